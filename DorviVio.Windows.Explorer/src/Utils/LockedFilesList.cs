using GalsaRio.Common.Locked;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace DorviVio.Windows.Explorer.Utils
{
    public class LockedFilesList : LockedList<string>
    {
        /// <summary>
        /// Snapshot taken under the lock; the returned wrapper is read-only and views a copy of
        /// the list.
        /// </summary>
        public ReadOnlyCollection<string> GetFiles()
        {
            lock (_lock)
                return new ReadOnlyCollection<string>(new List<string>(_list));
        }

        public string? GetFileByFilename(string fileName)
        {
            // Matches on file name only, ignoring case by the current culture; returns the first
            // match or null.
            lock (_lock)
                return _list.Find((f) => Path.GetFileName(f).Equals(fileName, System.StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
