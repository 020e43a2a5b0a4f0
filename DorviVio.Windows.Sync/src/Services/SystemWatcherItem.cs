/*
 * Record of one file system change: folder or file, paths, change kind and time.
 */
using System;

namespace DorviVio.Windows.Sync.Services
{
    public class SystemWatcherItem
    {
        public int Type; //1.Folder 2.File
        /// <summary>
        /// Any Type but 1, including default 0, counts as not a folder.
        /// </summary>
        public bool IsFolder => Type == 1;

        public string Path = String.Empty;
        public string OldPath = String.Empty;
        public System.IO.WatcherChangeTypes Action = System.IO.WatcherChangeTypes.All; //Created=1,Deleted=2,Changed=4,Renamed=8,All=15
        public DateTime EventTime = DateTime.MinValue;
    }
}
