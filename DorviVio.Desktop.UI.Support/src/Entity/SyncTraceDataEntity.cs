/*
 * Common record for a traced file or folder: name, URL, location and parent link, plus separate
 * local and server values for presence, size and last modification time.
 */
using System;

namespace DorviVio.Desktop.UI.Support.Entity
{
    #region SyncTraceDataEntity
    public class SyncTraceDataEntity
    {
        public string Name { get; set; }
        
        public string Url { get; set; }

        public string Location { get; set; }

        public FolderDataEntity Parent { get; set; }

        public bool HasLocal { get; set; }

        public bool HasServer { get; set; }

        public long SizeLocal { get; set; }

        public long SizeServer { get; set; }

        public DateTime LastModifiedLocal { get; set; }

        public DateTime LastModifiedServer { get; set; }
    } 
    #endregion
}
