/*
 * Merges a freshly fetched list of storages into the observable collection that the explorer
 * shows, and into the breadcrumb's folder list when one is given. RefreshStorageList builds and
 * orders new RootItem wrappers, updates items that already exist, inserts new ones and then
 * removes stale ones. When drive categories are configured, the list is rebuilt around three group
 * headers (Pinned, Your drives, Hidden); SetMoveAvailability and SetGroupExpander then set each
 * item's move and expand flags from header positions. Otherwise, FindRootItemIndexToInsert picks
 * insertion points that keep personal, organisation and shared storages in their sections.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Logger = GalsaRio.Log.Logger;

namespace DorviVio.Windows.Explorer.Handlers
{
    /// <summary>
    /// PostSharp's Log aspect is switched off for the whole class, and only members that re-add
    /// [Log] are traced.
    /// </summary>
    [Log(AttributeExclude = true)]
    public class StorageListHandler
    {
        /// <summary>
        /// Supplies the downloads database that is read when computing HasSyncedItems; each read of
        /// DownloadsDb asks the helper again.
        /// </summary>
        private IDbContextHelper _dbContextHelper;

        private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();

        public StorageListHandler(IDbContextHelper dbContextHelper)
        {
            _dbContextHelper = dbContextHelper;
        }

        /// <summary>
        /// Changes currentStoragesList in place rather than replacing it, so bound views see single
        /// inserts and removals. Breadcrumbs.Folders receives the same inserts at the same indices.
        /// </summary>
        [Log]
        public void RefreshStorageList(ObservableCollection<RootItem> currentStoragesList, FolderItem Breadcrumbs, List<StorageInfo> newStoragesList, TaskFactory taskFactory = null)
        {
            Logger.Debug("Start RefreshStorageList");

            // If either list is null, nothing is changed.
            if (currentStoragesList != null && newStoragesList != null)
            {
                // The database is fetched once here and reused for every storage in the update
                // loop below.
                var dFiles = DownloadsDb;
                var config = SettingsBase<Configuration>.Instance ?? throw new System.Exception("Can't get local config.");
                var storagesList = newStoragesList.FindAll(s => !s.IsShared).ConvertAll(s => new RootItem(s) { TaskFactory = taskFactory });
                // Personal storages sort before the others, and ties are ordered by title; the
                // CompareTo on the flags is reversed so that true comes first.
                storagesList?.Sort((s1, s2) => s1.StorageInfo?.IsUserPersonal == s2.StorageInfo?.IsUserPersonal ? s1.Title?.CompareTo(s2.Title) ?? 0 : s2.StorageInfo?.IsUserPersonal.CompareTo(s1.StorageInfo?.IsUserPersonal ?? false) ?? 0);
                var storagesListShared = newStoragesList.FindAll(s => s.IsShared).ConvertAll(s => new RootItem(s) { TaskFactory = taskFactory });
                storagesListShared?.Sort((s1, s2) => s1.Title?.CompareTo(s2.Title) ?? 0);

                if (storagesList == null)
                {
                    storagesList = new();
                }
                // Shared storages, sorted only by title, always follow all non-shared ones.
                storagesList.AddRange(storagesListShared);

                // Category handling runs only when the configuration lists at least one drive
                // category.
                bool isDriveCategoriesSupported = config.DriveCategories?.Count() > 0;
                if (isDriveCategoriesSupported)
                {
                    Logger.Debug("Start handle DriveCategories.");

                    // color for drives
                    storagesList.ForEach(s =>
                    {
                        if (s.StorageInfo?.IsUserBackup ?? false)
                        {
                            // A backup drive with no saved order is marked hidden, and whether it
                            // is shown at all comes from the configuration flag.
                            if (s.StorageInfo?.UserStorageProperties.OrderValue == null)
                            {
                                s.StorageInfo.UserStorageProperties.IsHidden = true;
                                s.IsVisible = config.IsEnableUserBackupDrive;
                            }
                        }

                        Logger.Debug($"Get order for: {s.Drive}.");
                        // A saved OrderValue wins; otherwise the 1-based position is used, so the
                        // third item without a saved value gets Order 3.
                        int order = s.StorageInfo?.UserStorageProperties.OrderValue ?? storagesList.IndexOf(s) + 1;
                        s.Order4UI = order;
                        s.Order = order;

                        // The category colour is looked up by Id and stays null when no configured
                        // category matches.
                        s.DriveCategory.Id = s.StorageInfo.UserStorageProperties.CategoryId;
                        s.DriveCategory.Color = config.DriveCategories?.FirstOrDefault(c => c.Id == s.DriveCategory.Id)?.Color;
                    });

                    Logger.Debug("Start creating roots of Drives Group.");

                    var rootPinned = new RootItem("Pinned", RootItemType.DrivesGroup) { Order4UI = RootItem.ORDER_PINNED };
                    var rootYour = new RootItem("Your drives", RootItemType.DrivesGroup) { Order4UI = RootItem.ORDER_YOUR };
                    var rootHidden = new RootItem("Hidden", RootItemType.DrivesGroup) { Order4UI = RootItem.ORDER_HIDDEN };

                    Logger.Debug("Start sort drives to Drives Group.");

                    var storagesPinned = storagesList.Where(s => s.StorageInfo?.UserStorageProperties?.IsPinned == true);
                    foreach (var storage in storagesPinned ?? Enumerable.Empty<RootItem>())
                    {
                        // For example, a pinned drive with Order 3 gets ORDER_PINNED + 3, so it
                        // sorts after its header, whose value is ORDER_PINNED itself.
                        storage.Order4UI = RootItem.ORDER_PINNED + storage.Order.Value;
                    }
                    var storagesYour = storagesList.Where(s => s.StorageInfo?.UserStorageProperties?.IsPinned == false && s.StorageInfo?.UserStorageProperties?.IsHidden == false);
                    foreach (var storage in storagesYour ?? Enumerable.Empty<RootItem>())
                    {
                        storage.Order4UI = RootItem.ORDER_YOUR + storage.Order.Value;
                    }
                    // This set holds the hidden drives; a drive that is neither pinned nor marked
                    // as not hidden falls in none of the three sets and is dropped from the
                    // rebuilt list.
                    var storagesVisible = storagesList.Where(s => s.StorageInfo?.UserStorageProperties?.IsHidden == true);
                    foreach (var storage in storagesVisible ?? Enumerable.Empty<RootItem>())
                    {
                        storage.Order4UI = RootItem.ORDER_HIDDEN + storage.Order.Value;
                    }

                    Logger.Debug("Start creating new drives list.");

                    List<RootItem> newStorageList = new();
                    newStorageList.Add(rootPinned);
                    newStorageList.AddRange(storagesPinned);
                    newStorageList.Add(rootYour);
                    newStorageList.AddRange(storagesYour);
                    newStorageList.Add(rootHidden);
                    newStorageList.AddRange(storagesVisible);
                    // Headers and drives are placed together by Order4UI, which is why each
                    // drive's Order4UI was offset by its group's constant.
                    newStorageList.Sort((s1, s2) => s1.Order4UI.CompareTo(s2.Order4UI));
                    // Move flags depend on the final header positions, so they are set only after
                    // sorting.
                    newStorageList.ForEach(s => SetMoveAvailability(s, newStorageList));
                    SetGroupExpander(newStorageList);
                    // This runs after SetGroupExpander, which sets the visibility of hidden items
                    // from the Hidden header; the configuration flag then wins for unordered
                    // backup drives.
                    foreach (var storage in newStorageList.Where(s => (s.StorageInfo?.IsUserBackup ?? false) && s.StorageInfo.UserStorageProperties.OrderValue == null))
                    {
                        storage.IsVisible = config.IsEnableUserBackupDrive;
                    }

                    // The rebuilt list, headers included, replaces storagesList, so the update
                    // loop below also matches group headers.
                    storagesList.Clear();
                    newStorageList.ForEach(s => storagesList.Add(s));

                    Logger.Debug("End handle DriveCategories.");
                }

                Logger.Debug("Start update current StorageList.");

                storagesList.ForEach(s =>
                {
                    // True only when the DesktopSync policy is on and the downloads store reports
                    // either synced options under the storage URL or a synced option for the
                    // item's own FileUrl.
                    s.HasSyncedItems = s.StorageInfo?.PolicySettings?.DesktopSync == true && (dFiles.ExistsSyncedOptionsStartsWith(s.StorageInfo.Url) || dFiles.FindOneSyncOptionsByUrl(s.FileUrl)?.IsSynced == true);
                    var sId = s.StorageInfo?.Id;
                    // Matching uses the Id when it is positive, otherwise the RemoteName for
                    // storages, and the Drive for group headers. SingleOrDefault throws if more
                    // than one existing item matches.
                    var sr = sId > 0
                        ? currentStoragesList.SingleOrDefault(f => (f.Type == RootItemType.SharedStorage || f.Type == RootItemType.Storage) && f.StorageInfo?.IsShared == s.StorageInfo?.IsShared && f.StorageInfo?.Id == sId)
                        : !s.IsDrivesGroup
                        ? currentStoragesList.SingleOrDefault(f => (f.Type == RootItemType.SharedStorage || f.Type == RootItemType.Storage) && f.StorageInfo?.IsShared == s.StorageInfo?.IsShared && f.StorageInfo?.RemoteName == s.StorageInfo?.RemoteName)
                        : currentStoragesList.SingleOrDefault(f => f.Drive?.Equals(s.Drive) ?? false);
                    if (sr != null)
                    {
                        if (!sr.IsDrivesGroup)
                        {
                            // The existing item is kept so that bindings survive; it only gets new
                            // storage info, and an UpdateDriveMessage is sent when the title, URL
                            // or info differ.
                            if (sr.Title != s.Title || sr.FileUrl != s.FileUrl || !sr.StorageInfo.Equals(s.StorageInfo))
                            {
                                sr.UpdateStorageInfo(s.StorageInfo);
                                Messenger.Default.Send(new UpdateDriveMessage { Drive = sr });
                            }
                        }
                        sr.HasSyncedItems = s.HasSyncedItems;
                    }
                    else
                    {
                        sr = s;
                        // With categories on, -1 is forced, so new items are placed relative to
                        // the Hidden header and not by title.
                        int index = isDriveCategoriesSupported ? -1 : FindRootItemIndexToInsert(currentStoragesList, s.Title, s.StorageInfo?.IsShared ?? false, s.StorageInfo?.IsUserPersonal ?? false);
                        if (index == -1)
                        {
                            var rootHidden = currentStoragesList.FirstOrDefault(r => r.Order4UI == RootItem.ORDER_HIDDEN);
                            // A hidden item goes just after the Hidden header, and other items go
                            // just before it. Without that header, the item is appended at the
                            // end.
                            index = rootHidden is not null ? s.IsHidden ? currentStoragesList.IndexOf(rootHidden) + 1 : currentStoragesList.IndexOf(rootHidden) : currentStoragesList.Count > 0 ? currentStoragesList.Count : 0;
                            currentStoragesList.Insert(index, s);
                            Breadcrumbs?.Folders.Insert(index, s);
                        }
                        else
                        {
                            currentStoragesList.Insert(index, s);
                            Breadcrumbs?.Folders.Insert(index, s);
                        }
                    }
                    s.IsCanShowProperties = true;
                    s.UpdateOverlayIcon();
                });

                Logger.Debug("End update current StorageList.");

                // The loop walks backwards so that RemoveAt does not shift indices that are still
                // to be visited.
                for (int i = currentStoragesList.Count - 1; i >= 0; i--)
                {
                    var s = currentStoragesList[i];
                    if (s.Type == RootItemType.SharedStorage || s.Type == RootItemType.Storage)
                    {
                        // Only storage items are checked here; group headers are never removed by
                        // this pass.
                        var sId = s.StorageInfo.Id;
                        var sr = sId > 0
                            ? storagesList.Find(f => f.StorageInfo?.IsShared == s.StorageInfo.IsShared && f.StorageInfo?.Id == sId)
                            : storagesList.Find(f => f.StorageInfo?.IsShared == s.StorageInfo.IsShared && f.StorageInfo?.RemoteName == s.StorageInfo.RemoteName);
                        if (sr == null)
                        {
                            currentStoragesList.RemoveAt(i);
                            // The breadcrumb entry is removed only when that index exists in its
                            // list.
                            if (Breadcrumbs?.Folders.Count > i)
                            {
                                Breadcrumbs.Folders.RemoveAt(i);
                            }
                        }
                        else if (sr.StorageInfo.StorageSpaceId != s.StorageInfo.StorageSpaceId || sr.StorageInfo.IsUserPersonal != s.StorageInfo.IsUserPersonal)
                        {
                            // A matched item keeps its object, but the space id and personal flag
                            // are copied from the fresh data.
                            s.StorageInfo.StorageSpaceId = sr.StorageInfo.StorageSpaceId;
                            s.StorageInfo.IsUserPersonal = sr.StorageInfo.IsUserPersonal;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an index that keeps personal storages first, then organisation storages, then
        /// shared storages ordered by title. Example: for [personal P, org "Beta", shared "Delta"],
        /// a shared "Charlie" is scanned from index 0, and the first shared item with a larger
        /// title is "Delta", so the result is 2.
        /// </summary>
        public int FindRootItemIndexToInsert(IList<RootItem> list, string title, bool isShared, bool isPersonal)
        {
            var index = -1;

            // The first storage of either kind marks the personal section, and the first
            // non-shared storage marks the organisation section; each defaults to list.Count when
            // it is absent.
            var rootPersonal = list.FirstOrDefault(d => d.Type == RootItemType.Storage || d.Type == RootItemType.SharedStorage);
            var rootOrg = list.FirstOrDefault(d => d.Type == RootItemType.Storage);

            int personalIndex = rootPersonal != null ? list.IndexOf(rootPersonal) : list.Count;
            int orgIndex = rootOrg != null ? list.IndexOf(rootOrg) : list.Count;

            if (isPersonal)
            {
                // A personal storage goes at the earlier of the two section starts.
                index = personalIndex < orgIndex ? personalIndex : orgIndex;
            }
            else
            {
                // Skips past an existing personal storage, so non-personal items are placed after
                // it.
                if (rootPersonal != null && rootPersonal.StorageInfo.IsUserPersonal)
                {
                    personalIndex++;
                }

                if (isShared || personalIndex < orgIndex)
                {
                    for (int i = isShared ? orgIndex : personalIndex; i < list.Count; i++)
                    {
                        var folder = list[i];
                        // The first item of the same shared kind whose title sorts after the new
                        // title is the insertion point.
                        if (folder.StorageInfo?.IsShared == isShared && title.CompareTo(folder.Title) < 0)
                        {
                            index = i;
                            break;
                        }
                    }
                }
            }
            if (index == -1)
            {
                // If no later title is found, shared items are appended at the end and others go
                // at the organisation start.
                index = isShared ? list.Count : orgIndex;
            }
            return index;
        }

        /// <summary>
        /// Sets the up and down flags from the positions of the three group headers. Example: in
        /// [Pinned header, A, B, Your header], A can move only down and B only up. Hidden items and
        /// headers always get both flags false.
        /// </summary>
        public void SetMoveAvailability(RootItem rootItem, IList<RootItem> storages)
        {
            int index = storages.IndexOf(rootItem);
            int pinnedIndex = storages.IndexOf(storages.FirstOrDefault(f => f.IsPinnedGroup));
            int yourIndex = storages.IndexOf(storages.FirstOrDefault(f => f.IsYourGroup));
            int hiddenIndex = storages.IndexOf(storages.FirstOrDefault(f => f.IsHiddenGroup));
            rootItem.IsCanMoveUp = false;
            rootItem.IsCanMoveDown = false;
            if (rootItem.IsPinned)
            {
                if (index > pinnedIndex + 1)
                {
                    rootItem.IsCanMoveUp = true;
                }
                if (index < yourIndex - 1)
                {
                    rootItem.IsCanMoveDown = true;
                }
            }
            else if (rootItem.IsYour)
            {
                if (index > yourIndex + 1)
                {
                    rootItem.IsCanMoveUp = true;
                }
                if (index < hiddenIndex - 1)
                {
                    rootItem.IsCanMoveDown = true;
                }
            }
        }

        /// <summary>
        /// Expects the Pinned, Your and Hidden headers to be present, each once. SingleOrDefault
        /// throws if a header appears twice.
        /// </summary>
        public void SetGroupExpander(IEnumerable<RootItem> storages)
        {
            var rootPinned = storages.SingleOrDefault(s => s.IsPinnedGroup);
            var isPinnedItems = storages.Any(s => s.IsPinned && s.IsVisible);
            // A group header is expanded only when at least one of its items is visible.
            rootPinned.IsGroupExpanded = isPinnedItems;

            var rootYour = storages.SingleOrDefault(s => s.IsYourGroup);
            var isYourItems = storages.Any(s => s.IsYour && s.IsVisible);
            rootYour.IsGroupExpanded = isYourItems;

            var rootHidden = storages.SingleOrDefault(s => s.IsHiddenGroup);
            // The Hidden header's expansion state is not changed here; its current value decides
            // whether every hidden item is shown.
            foreach (var storage in storages.Where(s => s.IsHidden))
            {
                storage.IsVisible = rootHidden.IsGroupExpanded;
            }
        }
    }
}
