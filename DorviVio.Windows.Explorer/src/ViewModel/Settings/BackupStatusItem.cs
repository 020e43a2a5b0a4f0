using System;

using PostSharp.Patterns.Model;
using PropertyChanged;

using DorviVio.Windows.FileActivity.ViewModel.FileActivity;

#pragma warning disable 649, 169

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    /// <summary>
    /// Represents a single item in the backup status list
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class BackupStatusItem
    {
        /// <summary>
        /// The type of backup
        /// </summary>
        public BackupType BackupType { get; set; }
        /// <summary>
        /// Is this an admin backup item ?
        /// </summary>
        public bool IsAdminItem
        {
            get
            {
                // Derived from BackupType only, so it follows whatever BackupType is set to; a
                // type other than Admin or User makes both flags false.
                return BackupType == BackupType.Admin;
            }
        }
        /// <summary>
        /// Is this a user backup item ?
        /// </summary>
        public bool IsUserItem
        {
            get
            {
                return BackupType == BackupType.User;
            }
        }
        /// <summary>
        /// The file path
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// Is the backup in progress
        /// </summary>
        public bool InProgress { get; set; }
        /// <summary>
        /// The progress percentage
        /// </summary>
        public int Progress { get; set; }
        /// <summary>
        /// Current backup item
        /// </summary>
        public FileActivityItem CurrentBackupItem { get; set; }
        /// <summary>
        /// Gets the title
        /// </summary>
        /// <returns>Title</returns>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string Title
        {
            get
            {
                // With no separator, LastIndexOf gives -1, so the index becomes 0 and the whole
                // path is kept. A null Path skips Substring and the title is just "...". For
                // example, "C:\Data\Docs" gives "...Docs"; a trailing separator leaves only "...".
                return "..." + Path?.Substring(Path?.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1 ?? 0);
            }
        }
    }
}
