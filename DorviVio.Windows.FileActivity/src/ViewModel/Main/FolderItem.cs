/*
 * Represents a folder node in a storage tree: it holds child folder and file collections and
 * derives its capability flags from the type and storage settings of its Root item. Sync state
 * combines the base result with records from the downloads database, so IsCanSyncNow can also
 * reflect synced entries nested below the folder. Overlay-icon refreshes travel up the Parent
 * chain and one level down into the child collections. The static FindParentFolder walks a
 * selected item's URL segments from the root's Folders downward, optionally creating missing
 * folder nodes along the way.
 */
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using PostSharp.Patterns.Model;
using PropertyChanged;
using PostSharp.Aspects;
using PostSharp.Serialization;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class FolderItem : StorageItem
    {
        /// <summary>
        /// Both collections start empty, so FindParentFolder and UpdateOverlayIcon can enumerate
        /// them right after construction.
        /// </summary>
        public FolderItem(string title) : base(title)
        {
            Folders = new ObservableCollection<FolderItem>();
            Files = new ObservableCollection<FileItem>();
        }

        #region Public Properties
        /// <summary>
        /// Written only by UpdateIsSynced: true when the folder is synced or when some synced
        /// record lies in a nested path below it.
        /// </summary>
        public bool IsCanSyncNow { get; set; }
        public bool IsLoaded { get; set; }
        public bool IsFolderSelected { get; set; }
        public bool IsShareFolderSupported { get; set; }

        public FolderItemType FolderType { get; set; }
        public ObservableCollection<FolderItem> Folders { get; set; }
        public ObservableCollection<FileItem> Files { get; set; }

        public virtual bool IsGenericFolder => FolderType == FolderItemType.Generic;
        public virtual bool IsFavouritesFolder => FolderType == FolderItemType.Favourites;
        public virtual bool IsHistoryFolder => FolderType == FolderItemType.History;
        public virtual bool IsWatchesFolder => FolderType == FolderItemType.Watches;
        public virtual bool IsCheckedOutFolder => FolderType == FolderItemType.CheckedOut;
        public virtual bool IsManagedFoldersFolder => FolderType == FolderItemType.ManagedFolders;
        public virtual bool IsSharedInFolder => FolderType == FolderItemType.SharedIn;
        public virtual bool IsSharedOutFolder => FolderType == FolderItemType.SharedOut;
        public virtual bool IsShareApprovalPendingFolder => FolderType == FolderItemType.ShareApprovalPending;
        /// <summary>
        /// Always false here, unlike the other type checks; a derived type has to override it.
        /// </summary>
        public virtual bool IsSharedUserFolder => false;
        public virtual bool IsFileRequestFolder => FolderType == FolderItemType.FileRequest;
       
        /// <summary>
        /// These default to false, so IsCanGroupChange is true only when a derived type overrides
        /// at least one of them.
        /// </summary>
        public virtual bool IsCanPin => false;
        public virtual bool IsCanUnpin => false;
        public virtual bool IsCanHide => false;
        public virtual bool IsCanUnhide => false;
        public bool IsCanGroupChange => IsCanPin || IsCanUnpin || IsCanHide || IsCanUnhide;

        /// <summary>
        /// The setters discard their values, so IsCanMove stays false unless a derived type
        /// overrides the getters.
        /// </summary>
        public virtual bool IsCanMoveUp { get => false; set { } }
        public virtual bool IsCanMoveDown { get => false; set { } }
        public bool IsCanMove => IsCanMoveUp || IsCanMoveDown;

        /// <summary>
        /// Requires a generic folder that is not a recycle-bin root, on a Storage or SharedStorage
        /// root that is not a user backup; the attributes leave it out of generated change
        /// notification.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsCanCopyPath => this is not RecycleBinRootItem && IsGenericFolder && Root.Type is RootItemType.SharedStorage or RootItemType.Storage && Root.StorageInfo?.IsUserBackup != true;

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public virtual bool IsCanShareFolder
        {
            get
            {
                var rootItem = Root;

                // The `== true` comparisons make a missing StorageInfo or PolicySettings yield
                // false; on a Storage root the root item itself is excluded, while every folder on
                // a SharedStorage root qualifies.
                return rootItem.StorageInfo?.IsUserBackup != true &&
                   rootItem.StorageInfo?.PolicySettings?.ShareFolder == true &&
                   rootItem?.StorageInfo?.Access == Common.Provision.StorageAccess.Owner &&
                    (rootItem.Type == RootItemType.SharedStorage || (rootItem.Type == RootItemType.Storage && rootItem != this));
            }
        }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsCanShowDriveInfo
        {
            get
            {
                var rootItem = Root;
                // True only for the root item itself, and only when that root is a Storage drive.
                return rootItem != null && rootItem == this && rootItem.Type == RootItemType.Storage;
            }
        }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsStorageDrive
        {
            get
            {
                var rootItem = Root;
                // Any folder under a Storage or SharedStorage root counts; a folder with no root
                // gives false.
                return rootItem != null ? rootItem.Type == RootItemType.Storage || rootItem.Type == RootItemType.SharedStorage : false;
            }
        }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public virtual bool IsCanShowPermissions
        {
            get
            {
                var rootItem = Root;
                // Only the root item of a SharedStorage drive offers permissions; every item below
                // it gives false.
                return this == rootItem ? rootItem.Type == RootItemType.SharedStorage : false;
            }
        }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public virtual bool IsCanShareOrShowPermissions =>
            IsCanShareFolder || IsCanShowPermissions || IsCanShowDriveInfo;
        #endregion

        #region Protected Properties
        /// <summary>
        /// A size of zero or less shows as an empty string instead of the base formatting.
        /// </summary>
        public override string HrSize => Size <= 0 ? "" : base.HrSize;
        #endregion

        #region Public Methods
        protected override IconInfo GetOverlayIcon()
        {
            // Cleared before the base computation, so an earlier message stays gone unless it is
            // set again.
            ErrorMessage = null;

            return base.GetOverlayIcon();
        }
        protected override void UpdateIsSynced()
        {
            base.UpdateIsSynced();
            
            // Consulted only when the base result is unsynced; the database record for this URL
            // then decides IsSynced.
            if (!IsSynced && !string.IsNullOrEmpty(FileUrl))
            {
                //make sure all childs are synced
                IsSynced = DbContextHelper.Instance.DownloadsDb.FindOneSyncOptionsIsSyncedByUrl(FileUrl, true).IsSynced;
            }

            IsCanSyncNow = IsSynced;

            // For an unsynced folder, look for synced records strictly below it. Example with
            // separator "/": for FileUrl "/a/b", "/a/b/c" leaves "/c" and counts, while "/a/bc"
            // leaves "c" and the record "/a/b" leaves "", so neither counts.
            if (!IsCanSyncNow)
            {
                //make sure do not have child with different sync state
                var sep = Root?.StorageInfo?.PathSeparator;
                // Without a root, storage info or URL the check is skipped and IsCanSyncNow stays
                // false.
                if (sep != null && !string.IsNullOrEmpty(FileUrl))
                {
                    IsCanSyncNow = DbContextHelper.Instance.DownloadsDb.FindAllSyncOptionsStartsWith(FileUrl).FindAll(so => so.IsSynced && so.FileUrl.Substring(FileUrl.Length).Contains(sep)).Count > 0;
                }
            }
        }
        /// <summary>
        /// Update overlay icon of this FolderItem and, if recursive, of its parents
        /// </summary>
        public async Task UpdateOverlayIcon(bool recursive = false, bool fromChilds = false)
        {
            // Refreshes this item, then climbs through each ancestor via this same overload;
            // children are not visited, and fromChilds is not read here.
            await base.UpdateOverlayIcon(recursive);

            if (recursive && Parent != null)
            {
                await Parent.UpdateOverlayIcon(recursive, true);
            }
        }
        /// <summary>
        /// Update overlay icon of this FolderItem and, if recursive, of its parents, child folders and files
        /// </summary>
        public override async Task UpdateOverlayIcon(bool recursive = false)
        {
            await base.UpdateOverlayIcon(recursive);

            if (recursive)
            {
                // The parent chain goes through the upward-only overload, and child folders do
                // too, so each child also repeats the ancestor walk; deeper descendants are not
                // visited by this method.
                Parent?.UpdateOverlayIcon(recursive, true);
                Folders.ToList().ForEach(async f => await f.UpdateOverlayIcon(recursive, false));
                // ToList snapshots the collections, so later additions or removals do not disturb
                // the enumeration.
                Files.ToList().ForEach(async f => await f.UpdateOverlayIcon());
            }
        }

        /// <summary>
        /// Returns the folder node that holds selectedFile, or the folder node itself when
        /// selectedFile is a folder. Example: for file URL rootUrl + "/a/b/f.txt" the segments are
        /// [a, b, f.txt], the loop runs twice and returns folder b. Returns null when no root
        /// exists, the item is a RootItem, its URL is empty or yields no segments, or a segment is
        /// missing and creation is off.
        /// </summary>
        public static FolderItem FindParentFolder(StorageItem selectedFile, RootItem rootItem, bool isCreateFolders = true, bool isShareFolderSupported = false)
        {
            FolderItem parentFolder = null;
            var root = rootItem ?? selectedFile.Root;

            if (root != null)
            {
                var isFound = false;
                var isSelectedFolder = selectedFile is FolderItem;
                
                if (selectedFile is not RootItem && !string.IsNullOrEmpty(selectedFile.FileUrl))
                {
                    // Each character of PathSeparator acts as a split point, and empty pieces from
                    // leading or doubled separators are dropped.
                    var pathSegments = selectedFile.FileUrl.Substring(root.StorageInfo.Url.Length).Split(root.StorageInfo.PathSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                    var loopCount = isSelectedFolder ? pathSegments.Count : pathSegments.Count - 1;

                    isFound = pathSegments.Count > 0;
                    if (isFound)
                    {
                        parentFolder = root;
                    }

                    var parents = new List<StorageItem>(selectedFile.Parents) ?? new List<StorageItem>();

                    //selectedFile.Parents contains the root item as first elemet ...
                    if (parents.Count > 0)
                    {
                        // Dropping the root makes parents[i] refer to the same depth as
                        // pathSegments[i].
                        parents = parents.Skip(1).ToList();
                    }

                    if (selectedFile is FolderItem)
                    {
                        // The selected folder is appended so it lines up with its own last
                        // segment.
                        parents.Add(selectedFile);
                    }

                    for (var i = 0; i < loopCount; i++)
                    {
                        var folderName = pathSegments[i];
                        // Matching ignores case; two sibling folders whose titles differ only in
                        // case make SingleOrDefault throw InvalidOperationException.
                        FolderItem folder = parentFolder.Folders.SingleOrDefault(f => f.Title.Equals(folderName, StringComparison.InvariantCultureIgnoreCase));
                        
                        if (folder == null)
                        {
                            if (isCreateFolders)
                            {
                                // An existing item at the same depth supplies the sharing flags;
                                // past the known parents they fall back to selectedFile's own
                                // flags.
                                var fileParent = parents.Count > i ? parents[i] : null;
                                folder = new FolderItem(folderName)
                                {
                                    FileUrl = root.StorageInfo.Url + string.Join(root.StorageInfo.PathSeparator, pathSegments.Take(i + 1)),
                                    Parent = parentFolder,
                                    IsSynced = true,
                                    IsShareFolderSupported = isShareFolderSupported,
                                    IsSharedAsDrive = fileParent?.IsSharedAsDrive ?? selectedFile.IsSharedAsDrive,
                                    IsShared = fileParent?.IsShared ?? selectedFile.IsShared
                                };
                                parentFolder.Folders.Add(folder);
                            }
                            else
                            {
                                // Without creation, a missing segment ends the walk and the result
                                // becomes null, whether or not the parent is loaded.
                                if (parentFolder.IsLoaded)
                                {
                                    isFound = false;
                                    break;
                                }
                                else
                                {
                                    isFound = false;
                                    break;
                                }
                            }
                        }
                        parentFolder = folder;
                    }
                }

                if (!isFound)
                {
                    // A walk that stopped early returns null rather than the last folder reached.
                    parentFolder = null;
                }
            }
            return parentFolder;
        }
        #endregion
    }
}
