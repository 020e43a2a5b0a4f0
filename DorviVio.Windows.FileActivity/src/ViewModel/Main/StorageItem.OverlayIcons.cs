/*
 * Supplies the display state of a storage item in a tree: overlay icons for sync and check-out
 * state, icon margins, size text, error text and the item's path inside its storage root.
 * UpdateOverlayIcon runs on a background task. It refreshes IsSynced from the downloads database,
 * asks a messenger recipient for the file's overlay status, and maps both statuses to icons
 * through the shared sOverlayIcons table before raising change notices. Path lookup walks Parent
 * links up to a RootItem, whose storage info supplies the separator and storage name. Lookup
 * failures are swallowed and yield an icon with code zero, which the visibility properties treat
 * as hidden.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.LocalStore.Helpers;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Extensibility;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalsaRio.Common.Utils;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    public partial class StorageItem
    {
        /// <summary>
        /// Fixed margins of 5 and 20 are fed to the same MARGIN_TEMPLATE that GetIconMargin uses.
        /// </summary>
        private string GetSmallMargin()
        {
            return string.Format(MARGIN_TEMPLATE, 5);
        }

        private string GetLargeMargin()
        {
            return string.Format(MARGIN_TEMPLATE, 20);
        }

        /// <summary>
        /// Each icon counts only when its login feature is on and its id is above zero. For
        /// example, a favourite alone gives ICON_WITH. Both icons give 2 * ICON_WITH. Tracked
        /// changes alone also gives 2 * ICON_WITH, so a tracked item keeps the same margin whether
        /// or not it is a favourite.
        /// </summary>
        private string GetIconMargin()
        {
            var iconCnt = 0;
            var isSpaceMargin = false;
            if (LoginStatusProvider.Instance.LoginFeatures.IsSupportFavourites
                && FavoriteId.HasValue && FavoriteId > 0)
            {
                isSpaceMargin = true;
                iconCnt += ICON_WITH;
            }

            if (LoginStatusProvider.Instance.LoginFeatures.IsSupportTrackChanges
                && TrackChangesReferenceId.HasValue && TrackChangesReferenceId > 0)
            {
                if (isSpaceMargin)
                {
                    iconCnt += ICON_WITH;
                }
                else
                {
                    iconCnt += 2 * ICON_WITH;
                }
            }

            return string.Format(MARGIN_TEMPLATE, iconCnt);
        }

        public bool IsEditMode { get; set; } = false;

        public bool IsBackGroundSelected { get; set; } = false;

        public IconInfo OverlayIcon
        {
            get; set;
        }

        public IconInfo NotSyncOverlayIcon
        {
            get; set;
        }

        /// <summary>
        /// A code of zero is what the fallback icons carry, so those icons count as not visible.
        /// </summary>
        public bool OverlayIconVisible
        {
            get
            {
                return OverlayIcon != null && OverlayIcon.Code != 0;
            }
        }

        public bool NotSyncOverlayIconVisible
        {
            get
            {
                return NotSyncOverlayIcon != null && NotSyncOverlayIcon.Code != 0;
            }
        }

        /// <summary>
        /// GetOverlayIcon writes this on each refresh. HasErrorMessage treats null and empty text
        /// alike.
        /// </summary>
        public string ErrorMessage
        {
            get => GetErrorMessage(); set => SetErrorMessage(value);
        }

        public bool HasErrorMessage
        {
            get
            {
                return !string.IsNullOrEmpty(ErrorMessage);
            }
        }

        /// <summary>
        /// Yields null when there is no root, or when the root lacks storage info or policy
        /// settings.
        /// </summary>
        public bool? IsDesktopSync => Root?.StorageInfo?.PolicySettings?.DesktopSync;

        public string PathSeparator => Root?.StorageInfo?.PathSeparator;

        public StoragePreviewImage PreviewImage
        {
            get;
            private set;
        } = null;

        /// <summary>
        /// Both attributes keep this flag out of automatic change notification.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsJustDownloaded { get; set; } = false;

        public long ServerSize { get; set; } = 0;

        [AlsoNotifyFor(nameof(HrSize))]
        public long Size
        {
            get
            {
                return _size;
            }
            // Setting Size also reformats HrSize, and tells of HrSize too (its getter reads the
            // field, which the weaving does not follow); UpdateOverlayIcon signals it as well.
            set
            {
                _size = value;
                _hrSize = FSUtil.FormatSize(_size);
            }
        }

        public virtual string HrSize
        {
            get
            {
                return _hrSize;
            }
        }

        /// <summary>
        /// Compares against the larger of the server and local sizes, so an item whose copies
        /// differ in size is judged by the bigger one. Throws if no root is reachable, since Root
        /// is then null.
        /// </summary>
        public bool IsDeltaSyncSupported
        {
            get
            {
                return Root.StorageInfo?.CheckDeltaSyncApplicable(ServerSize > Size ? ServerSize : Size) ?? false;
            }
        }

        public void GetStorageItemPath(out string relativePath, out string storageName)
        {
            GetStorageItemPath(out relativePath, out storageName, out StorageInfo storageInfo);
        }

        /// <summary>
        /// The topmost ancestor must be a RootItem, because its StorageInfo and Title are read
        /// after the cast. Example: item "c" under "b" under root "Docs" with separator "/" gives
        /// paths [Docs, b, c], relativePath "b/c", and storageName from StorageInfo.Name. A root
        /// item itself gets an empty relativePath.
        /// </summary>
        public void GetStorageItemPath(out string relativePath, out string storageName, out StorageInfo storageInfo)
        {
            relativePath = "";
            storageName = "";

            List<string> paths = new List<string>();
            StorageItem lastItem = this;
            while (true)
            {
                // Inserting at the front leaves the root title first and this item's title last.
                paths.Insert(0, lastItem.Title);

                if (lastItem.Parent == null)
                    break;

                lastItem = lastItem.Parent;
            }

            RootItem rootItem = lastItem as RootItem;

            // The root title is skipped. Without storage info the separator is empty, so titles
            // are joined with nothing between them.
            relativePath = paths.Count > 1 ? string.Join(rootItem.StorageInfo?.PathSeparator??"", paths.Skip(1)) : "";

            if (rootItem.StorageInfo == null)
            {
                storageName = rootItem.Title;
            }
            else
            {
                storageName = rootItem.StorageInfo.Name;
            }
            // The storage info is handed out through Clone rather than as the root's own instance,
            // and is null when the root has none.
            storageInfo = (StorageInfo)rootItem.StorageInfo?.Clone();
        }

        public virtual async Task UpdateOverlayIcon(bool recursive = false)
        {
            // The database lookup and the messenger round trip run off the caller's thread.
            await Task.Run(() =>
            {
                this.UpdateIsSynced();
                this.OverlayIcon = this.GetOverlayIcon();
                this.NotSyncOverlayIcon = this.GetNotSyncOverlayIcon();
                // Change notice for OverlayIcon is raised here by hand, after both icons have been
                // assigned.
                NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(OverlayIcon));
                NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(HrSize));
            });
        }

        /// <summary>
        /// Any exception, including one raised by a null result, leaves IsSynced as it was.
        /// </summary>
        protected virtual void UpdateIsSynced()
        {
            try
            {
                var stgItem = DbContextHelper.Instance.DownloadsDb.FindOneSyncOptionsIsSyncedByUrl(FileUrl, true);
                IsSynced = stgItem.IsSynced;
            }
            catch (Exception exp)
            {
            }
        }

        protected virtual IconInfo GetOverlayIcon()
        {
            try
            {
                // MvvmLight's Send is synchronous, so a registered recipient fills in
                // OverlayStatus and ErrorMessage before the next line reads them.
                var fullPath = Path.Combine(CommonService.Instance.RootPath, RelativePath);
                GetOverlayStatusMessage overlayMessage = new GetOverlayStatusMessage(fullPath, false);
                Messenger.Default.Send(overlayMessage);
                // Error text is kept only for the Error status and is cleared for every other
                // status.
                this.ErrorMessage = overlayMessage.OverlayStatus == DorviVio.Windows.FileActivity.Messages.OverlayStatus.Error ? overlayMessage.ErrorMessage : null;
                // A status with no entry in sOverlayIcons gets a code-zero icon, which stays
                // hidden.
                return sOverlayIcons.FirstOrDefault(oIcon => oIcon.Overlay == overlayMessage.OverlayStatus)?.Icon ?? new IconInfo
                {

                    Style = StorageItem.sFontAwesomeStyle,
                    Code = '\0'
                };
            }
            catch (Exception exp)
            {
                return new IconInfo
                {

                    Style = StorageItem.sFontAwesomeStyle,
                    Code = '\0'
                };
            }
        }

        protected virtual IconInfo GetNotSyncOverlayIcon()
        {
            try
            {
                // With CheckOutBy empty the status stays NotSynced. When it is set, CheckedOutLock
                // true gives CheckedOut and false gives CheckedOutByMe.
                var overlayStatus = OverlayStatus.NotSynced;
                if (!string.IsNullOrEmpty(CheckOutBy))
                {
                    if (CheckedOutLock)
                    {
                        overlayStatus = OverlayStatus.CheckedOut;
                    }
                    else
                    {
                        overlayStatus = OverlayStatus.CheckedOutByMe;
                    }
                }

                return sOverlayIcons.FirstOrDefault(oIcon => oIcon.Overlay == overlayStatus)?.Icon ?? new IconInfo
                {

                    Style = StorageItem.sFontAwesomeStyle,
                    Code = '\0'
                };
            }
            catch (Exception exp)
            {
                return new IconInfo
                {

                    Style = StorageItem.sFontAwesomeStyle,
                    Code = '\0'
                };
            }
        }

        public override string ToString()
        {
            // Parent is formatted through its own ToString, so the text chains up through the
            // ancestors.
            return string.Format("{0} / {1} / {2} / ({3})", Title, HrSize, Modified, Parent);

        }
    }

}
