/*
 * Entity Framework row in FoldersSettings holding per-folder sync data: URL, last sync time, last
 * event id and two flags.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DorviVio.Windows.LocalStore
{
    [Table("FoldersSettings")]
    public class FolderSettings
    {
        [Key]
        public long Id { get; set; }
        public string FolderUrl { get; set; }

        private DateTime _lastSyncTime = DateTime.MinValue;

        public DateTime LastSyncTime
        {
            get { return _lastSyncTime; }
            // Unspecified kinds are converted to UTC as local time; Utc and Local values are kept.
            set { _lastSyncTime = (value.Kind == DateTimeKind.Unspecified) ? value.ToUniversalTime() : value; }
        }

        public int? LastEventId { get; set; }

        public bool IsForceSync { get; set; }
        public bool IsNotFound { get; set; }
    }
}
