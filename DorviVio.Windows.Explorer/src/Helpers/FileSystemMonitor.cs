using System;
using System.Collections.Generic;
using System.IO;

namespace DorviVio.Windows.Explorer.Helpers
{
    /// <summary>
    /// The local folder watch of a main window, as its state uses it: Watch follows the direct
    /// children of the open synced folder's local path and reports their changes through
    /// FileChangesFiltered; RemoveWatcher (or the next Watch) ends the watch.
    /// </summary>
    public class FileSystemMonitor
    {
        private FileSystemWatcher _watcher;

        public event Action<List<RenamedEventArgs>> FileChangesFiltered;

        /// <summary>
        /// Watches the folder at path in place of the one watched before; a null path, or a folder
        /// not on disk, leaves nothing watched.
        /// </summary>
        public void Watch(string path)
        {
            RemoveWatcher();
            if (path == null || !Directory.Exists(path))
                return;

            _watcher = new FileSystemWatcher(path) { NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite };
            FileSystemEventHandler changed = (s, e) => FileChangesFiltered?.Invoke(new List<RenamedEventArgs> { new RenamedEventArgs(e.ChangeType, path, e.Name, e.Name) });
            _watcher.Created += changed;
            _watcher.Changed += changed;
            _watcher.Renamed += (s, e) => FileChangesFiltered?.Invoke(new List<RenamedEventArgs> { e });
            _watcher.EnableRaisingEvents = true;
        }

        public void RemoveWatcher()
        {
            _watcher?.Dispose();
            _watcher = null;
        }
    }
}
