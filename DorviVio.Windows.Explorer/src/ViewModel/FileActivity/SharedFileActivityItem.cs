/*
 * Models activity on shared files: SharedFileActivityItem gives the shared item's file to the base
 * FileActivityItem and also keeps the SharedFileItem, while SharedFileDownloadInfo adds a ShareId
 * to the download info.
 */
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class SharedFileActivityItem : FileActivityItem
    {
        public SharedFileActivityItem()
        {
        }

        /// <summary>The activity on a shared file: its StorageItem is the shared item's file.</summary>
        public SharedFileActivityItem(SharedFileItem sharedItem) : base(sharedItem?.File)
        {
            // A null sharedItem is accepted: the ?. operator passes null to the base, and
            // SharedItem stays null.
            SharedItem = sharedItem;
        }

        public SharedFileItem SharedItem { get; set; }
    }

    public class SharedFileDownloadInfo : FileDownloadInfo
    {
        public string ShareId { get; set; }
    }
}
