using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// Per-URL sync and open-state flags for a file or folder.
    /// </summary>
    [Table("SyncOptions")]
    public class SyncOptions
    {
        /// <summary>
        /// Sync Option ID
        /// </summary>
        [Key]
        public long Id { get; set; }
        public string FileUrl { get; set; }
        public bool IsFolder { get; set; }
        public bool IsSynced { get; set; }

        /// <summary>
        /// How many opened handles are opened on this file
        /// </summary>
        public int OpenedCount { get; set; }
        
        // <summary>
        // indicates wether the file is already checked out becuase it's opened in our drives
        // </summary>
        public bool CheckedOutByOpen { get; set; }

        // <summary>
        // Indicates if file is just added to sync
        // </summary>
        public bool IsJustAddedToSync { get; set; }

        /// <summary>
        /// Runtime-only flags, not stored; they reset on every load.
        /// </summary>
        [NotMapped]
        public bool IsMatched { get; set; }
        [NotMapped]
        public bool HasSynced { get; set; }

        public override string ToString()
        {
            return $"Id: {Id}, Url: {FileUrl}, IsFolder: {IsFolder}, IsSynced: {IsSynced}, OpenedCount: {OpenedCount}";
        }

    }
}
