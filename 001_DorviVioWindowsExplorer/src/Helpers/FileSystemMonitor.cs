using System;
using System.Collections.Generic;
using System.IO;

namespace DorviVio.Windows.Explorer.Helpers
{
    /// <summary>
    /// Watches the folder open in a main window for local file changes and reports them, filtered,
    /// through FileChangesFiltered; RemoveWatcher stops watching (e.g. when the folder leaves sync).
    /// </summary>
    public class FileSystemMonitor
    {
        private FileSystemWatcher _watcher;

        public event Action<List<RenamedEventArgs>> FileChangesFiltered;

        public void RemoveWatcher()
        {
            _watcher?.Dispose();
            _watcher = null;
        }
    }
}
