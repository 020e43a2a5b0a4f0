/*
 * Wraps a share approval record and its storage item for display in a list, deriving title, folder
 * status, expiry, drive, recipients and creation time from the record on each read. The
 * constructor tags the storage item with the record's id and starts loading an icon chosen from
 * the folder flag or the joined item names. Several derived properties are excluded from change
 * notification.
 */
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Interfaces;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class ShareApprovalItemEx : IFolderColumnComparer
    {
        public bool IsSelected { get; set; }

        public bool IsPurging { get; set; }

        /// <summary>
        /// True when the record is null or has no ExpiryAt, since ExpireAt is then null.
        /// </summary>
        public bool IsNoExpiry { get => ExpireAt == null; }

        public bool IsGroupItem { get; set; }

        public bool IsDownLevelItem { get; set; } = true;

        /// <summary>
        /// Item names joined with ", ", e.g. names a and b give "a, b"; a null record or item list
        /// gives an empty string.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string Title { get => string.Join(", ", ShareApprovalItem?.Items?.Select(i => i.Name) ?? Enumerable.Empty<string>()); }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        /// <summary>
        /// Calculated from (our) children's IsFolder.
        /// I.e. if there is at least one child shared link that refers to a folder, then we're the folder item.
        /// </summary>
        public bool IsFolder => ShareApprovalItem?.Items?.Any(i => i.IsFolder) == true;

        public string Drive => ShareApprovalItem?.DriveInfo?.Name;

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public DateTime? ExpireAt => ShareApprovalItem?.ExpiryAt?.ToLocalTime();

        public string FileType => StorageItem?.FileType;

        public long? Size => StorageItem?.Size;

        public string UserFullName => ShareApprovalItem?.Username;

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string Recipients => string.Join(", ", ShareApprovalItem?.Recipients);

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public DateTime? CreatedAt => ShareApprovalItem?.CreatedAt.ToLocalTime();

        public string WorkflowType => ShareApprovalItem?.Type.ToString();

        public ShareApprovalItem ShareApprovalItem { get; set; }

        public StorageItem StorageItem { get; set; }

        public IconInfo Icon { get; set; }

        protected virtual async Task UpdateFileIcon()
        {
            // Folders get a fixed glyph; files get an icon looked up from Title, which for several
            // items is the joined names.
            if (IsFolder)
                Icon = new IconInfo { Code = (char)0xF114 };
            else
                Icon = await FileItem.GetFileIcon(Title);
        }

        public ShareApprovalItemEx(ShareApprovalItem item, StorageItem storageItem)
        {
            ShareApprovalItem = item;
            StorageItem = storageItem;
            // Both arguments must be non-null, or these assignments throw.
            StorageItem.WorkflowReferenceId = item.Id;
            // The returned task is not awaited, so Icon may be set after the constructor returns.
            UpdateFileIcon();
        }
    }
}
