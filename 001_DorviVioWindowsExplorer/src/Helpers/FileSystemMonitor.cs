using System;
using System.Collections.Generic;
using System.IO;

namespace DorviVio.Windows.Explorer.Helpers
{
    /// <summary>
    /// The local folder watch of a main window, as its state uses it: it subscribes to
    /// FileChangesFiltered and calls RemoveWatcher when the folder leaves sync. No caller starts a
    /// watch, so nothing is reported and there is nothing to remove.
    /// </summary>
    public class FileSystemMonitor
    {
        public event Action<List<RenamedEventArgs>> FileChangesFiltered;

        public void RemoveWatcher()
        {
        }
    }
}
