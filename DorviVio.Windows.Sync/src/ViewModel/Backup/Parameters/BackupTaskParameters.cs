using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Sync.ViewModel.Backup.Parameters
{
    /// <summary>
    /// IsStartBackupNow asks for an immediate backup rather than waiting for the scheduled timer.
    /// </summary>
    public class BackupTaskParameters : FileActivityItemParameters
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is start backup now.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is start backup now; otherwise, <c>false</c>.
        /// </value>
        public bool IsStartBackupNow { get; set; }
    }
}
