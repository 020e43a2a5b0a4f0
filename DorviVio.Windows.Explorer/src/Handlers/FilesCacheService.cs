/*
 * Mirrors folder listings in a local PetaPoco database so a folder's contents can be shown from
 * the cache. Each cached folder is one FilesHeadCache row keyed by FolderUrl, with one
 * FilesContentCache row per child pointing to it by FilesHeadId. Subfolders that were listed have
 * their own head rows, so deletes and renames walk that tree. Reads run at once, while saves,
 * deletes and updates are skipped unless IsUseFilesCache is on, and otherwise run later on the
 * thread pool, each under the static dbLock inside one transaction. The database handle and the
 * lock are static, so every instance shares them.
 */
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.LocalStore.Models;
using GalaSoft.MvvmLight.Messaging;
using PetaPoco;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class FilesCacheService
    {
        /// <summary>
        /// Each new instance replaces this shared handle; the null checks on it make the load
        /// methods return null when it is unset.
        /// </summary>
        private static IDatabase petaPocoDB = null;
        private static readonly object dbLock = new object();
        /// <summary>
        /// Downloads store used here only to read each item's sync state.
        /// </summary>
        private DownloadsDbContext dFiles = null;
        private IMessenger _messenger;

        /// <summary>
        /// Starts false, so nothing is written until it is set directly or a
        /// DebugSettingsChangedMessage turns it on; reads are not gated by it.
        /// </summary>
        public bool IsUseFilesCache { get; set; }

        public FilesCacheService(DorviVio.Windows.LocalStore.Helpers.DbContextHelper dbContextHelper, IMessenger messenger)
        {
            petaPocoDB = dbContextHelper.FilesCacheDb;
            dFiles = dbContextHelper.DownloadsDb;
            _messenger = messenger;

            _messenger.Register<DebugSettingsChangedMessage>(this, DebugSettingsChangedMessageHandler);
        }

        ~FilesCacheService()
        {
            _messenger.Unregister<DebugSettingsChangedMessage>(this, DebugSettingsChangedMessageHandler);
        }

        /// <summary>
        /// Applies to later write calls only, since each write checks the flag before queuing its
        /// task.
        /// </summary>
        private void DebugSettingsChangedMessageHandler(DebugSettingsChangedMessage message)
        {
            IsUseFilesCache = message.Debug.IsUseFilesCache;
        }

        /// <summary>
        /// Returns null when the folder has no head row, otherwise one item per cached child, which
        /// may be an empty list. Only the head lookup runs under dbLock; building the items and the
        /// sync lookups in dFiles run outside it.
        /// </summary>
        public List<StorageItem> LoadFilesCacheFromDb(FolderItem folderItem)
        {
            List<StorageItem> result = null;
            FilesHeadCache cacheHead;
            lock (dbLock)
            {
                cacheHead = LoadFilesHeadCacheFromDB(folderItem.FileUrl);
            }
            if (cacheHead != null)
            {
                result = new List<StorageItem>();
                foreach (FilesContentCache item in cacheHead?.FilesContentCache)
                {
                    var storageItem = LoadContentHelper.BuildStorageItem(item.FileUrl, item.IsFolder, true, false);
                    storageItem.Parent = folderItem;
                    // The cached values stand in for both the local and the server date and size,
                    // since only one of each is stored.
                    storageItem.Modified = item.Modified;
                    storageItem.ServerModified = item.Modified;
                    storageItem.Size = item.Size;
                    storageItem.ServerSize = item.Size;
                    storageItem.CheckOutBy = item.CheckOutBy;
                    storageItem.CheckedOutLock = item.CheckedOutLock;
                    storageItem.IsSharedAsDrive = item.IsSharedAsDrive;
                    storageItem.IsShared = item.IsShared;
                    storageItem.WorkflowReferenceId = item.WorkflowReferenceId;
                    storageItem.FavoriteId = item.FavoriteId;
                    storageItem.TrackChangesReferenceId = item.TrackChangesReferenceId;

                    if (storageItem is FileItem fileItem)
                    {
                        // A null status leaves the item's own default in place.
                        if (item.ViewSuppotStatus != null)
                        {
                            fileItem.ViewSupportStatus = (ViewSupportStatus)item.ViewSuppotStatus;
                        }
                        fileItem.Tags = item.Tags;
                    }

                    // Sync state comes from the downloads store, not the cache, and items are only
                    // ever marked synced here, never cleared.
                    if (dFiles.FindOneSyncOptionsIsSyncedByUrl(item.FileUrl, true)?.IsSynced ?? false)
                    {
                        storageItem.IsSynced = true;
                    }

                    result.Add(storageItem);
                }
            }
            return result;
        }

        /// <summary>
        /// With IsHeadOnly the child rows are not loaded; callers use this when they only need the
        /// head's Id.
        /// </summary>
        private FilesHeadCache LoadFilesHeadCacheFromDB(string fileUrl, bool IsHeadOnly = false)
        {
            FilesHeadCache cacheHead = null;
            cacheHead = petaPocoDB?.FirstOrDefault<FilesHeadCache>("WHERE FolderUrl=@0", fileUrl);
            if (!IsHeadOnly && (cacheHead != null))
            {
                cacheHead.FilesContentCache = LoadFilesContentCacheFromDB(cacheHead.Id);
            }
            return cacheHead;
        }

        private List<FilesContentCache> LoadFilesContentCacheFromDB(int headId)
        {
            // Returns null when no database handle is set.
            return petaPocoDB?.Query<FilesContentCache>("WHERE FilesHeadId=@0", headId)?.ToList();
        }

        private FilesContentCache LoadFilesContentCacheFromDB(string fileUrl)
        {
            // Matches by URL across all heads and takes the first row found.
            return petaPocoDB?.Query<FilesContentCache>("WHERE FileUrl=@0", fileUrl)?.FirstOrDefault();
        }

        /// <summary>
        /// Replaces the cached listing of one folder with the given items. The call returns at once
        /// and the write happens later on a pool thread, so a read made right after may still see
        /// the old listing.
        /// </summary>
        public void SaveFilesCacheToDb(string fileUrl, IList<StorageItem> cache)
        {
            if (!IsUseFilesCache)
                return;

            Task.Run(() =>
            {
                lock (dbLock)
                using (ITransaction trans = petaPocoDB.GetTransaction())
                {
                    FilesHeadCache cacheHead = null;
                    FilesHeadCache cacheHeadTmp = LoadFilesHeadCacheFromDB(fileUrl);
                    // delete old entries
                    if (cacheHeadTmp != null)
                    {
                        // Cached subfolders missing from the new listing lose their head row.
                        // Example: with old children A (a folder) and B, and new children B and C,
                        // A's head is deleted, rows A and B are removed, and rows B and C are
                        // inserted.
                        cacheHeadTmp.FilesContentCache.Where(c => c.IsFolder && !cache.Any(cc => cc.FileUrl.Equals(c.FileUrl))).ToList().ForEach(f =>
                        {
                            // cacheHead is only scratch here; it is set to this folder's head
                            // right after the loop.
                            cacheHead =  LoadFilesHeadCacheFromDB(f.FileUrl, true);
                            if (cacheHead != null)
                            {
                                petaPocoDB?.Delete(cacheHead);
                            }
                        });
                        cacheHead = cacheHeadTmp;
                        // All child rows are removed, even ones still present, because the loop
                        // below inserts the whole list again.
                        petaPocoDB?.Delete<FilesContentCache>("WHERE FilesHeadId=@0", cacheHead.Id);
                    }
                    else
                    {
                        cacheHead = new FilesHeadCache
                        {
                            FolderUrl = fileUrl
                        };
                        // The Id this save gives the new head becomes the FilesHeadId of the rows
                        // inserted below.
                        petaPocoDB?.Save(cacheHead);
                    }

                    foreach (StorageItem item in cache)
                    {
                        FilesContentCache cacheItem = StorageItemToCacheItem(cacheHead.Id, item);
                        petaPocoDB?.Save(cacheItem);
                    }

                    // Without Complete the transaction is rolled back on dispose, discarding every
                    // delete and insert above.
                    trans.Complete();
                }
            });
        }

        /// <summary>
        /// Removes an item from its parent's cached listing and, if it is a cached folder, its
        /// whole subtree, all in one transaction. Requires storageItem.Parent to be set.
        /// </summary>
        public void DeleteFilesCacheFromDB(StorageItem storageItem)
        {
            if (!IsUseFilesCache)
                return;

            Task.Run(() =>
            {
                lock (dbLock)
                using (ITransaction trans = petaPocoDB.GetTransaction())
                {
                    FilesHeadCache cacheHeadTmp = LoadFilesHeadCacheFromDB(storageItem.Parent.FileUrl);
                    if (cacheHeadTmp != null)
                    {
                        FilesContentCache itemToDelete = cacheHeadTmp.FilesContentCache.FirstOrDefault(c => c.FileUrl.Equals(storageItem.FileUrl));
                        if (itemToDelete != null)
                        {
                            petaPocoDB?.Delete(itemToDelete);
                        }
                    }
                    // Runs the string overload inside the same lock and transaction, so the row
                    // and the subtree are removed together or not at all.
                    DeleteFilesCacheFromDB(storageItem.FileUrl);
                    trans.Complete();
                }
            });
        }

        /// <summary>
        /// Deletes a folder's subtree depth first: subfolder heads are removed recursively, then
        /// this folder's child rows, then its head. With no head row, the URL is treated as a plain
        /// item and its first matching row is deleted. It is not gated by IsUseFilesCache and takes
        /// no lock or transaction itself, so it relies on its caller for those, as the overload
        /// above provides.
        /// </summary>
        public void DeleteFilesCacheFromDB(string fileUrl)
        {
            FilesHeadCache cacheHeadTmp = LoadFilesHeadCacheFromDB(fileUrl);
            if (cacheHeadTmp != null)
            {
                if (cacheHeadTmp.FilesContentCache != null)
                {
                    // delete folder entries if exist
                    foreach (FilesContentCache item in cacheHeadTmp.FilesContentCache.Where(c => c.IsFolder))
                    {
                        DeleteFilesCacheFromDB(item.FileUrl);
                    }

                    foreach (FilesContentCache item in cacheHeadTmp.FilesContentCache)
                    {
                        petaPocoDB?.Delete(item);
                    }
                    petaPocoDB?.Delete(cacheHeadTmp);
                }
            }
            else
            {
                FilesContentCache contentCache = LoadFilesContentCacheFromDB(fileUrl);
                if (contentCache != null)
                {
                    petaPocoDB?.Delete(contentCache);
                }
            }
        }

        /// <summary>
        /// Writes one item's change into the cache. With no oldName, the item is added to its
        /// parent's listing. With oldName, the row under the old URL is updated, and for a folder
        /// its cached subtree is moved to the new URL. Nothing is written when the parent, or the
        /// old row, is not cached.
        /// </summary>
        public void UpdateFileCacheInDb(StorageItem item, string oldName = null)
        {
            if (!IsUseFilesCache)
                return;

            Task.Run(() =>
            {
                lock (dbLock)
                using (ITransaction trans = petaPocoDB.GetTransaction())
                {
                    if (item.IsFolder)
                    {
                        if (oldName == null)
                        {
                            FilesHeadCache cacheHead = LoadFilesHeadCacheFromDB(item.Parent.FileUrl, true);
                            if (cacheHead != null)
                            {
                                FilesContentCache cacheItem = StorageItemToCacheItem(cacheHead.Id, item);
                                petaPocoDB?.Save(cacheItem);
                            }
                        }
                        else
                        {
                            // The old URL is the item's URL cut before the last occurrence of its
                            // title and joined with oldName. Example: FileUrl /docs/New, Title New
                            // and oldName Old give /docs/ and then /docs/Old, because Path.Combine
                            // adds no separator after a trailing slash.
                            string oldUrl = Path.Combine(item.FileUrl.Substring(0, item.FileUrl.LastIndexOf(item.Title)), oldName);
                            string fileUrl = item.Parent.FileUrl;
                            FilesHeadCache cacheHead = LoadFilesHeadCacheFromDB(fileUrl);
                            if (cacheHead != null)
                            {
                                // A folder's row is looked up inside its parent's listing, while a
                                // file's row below is found by URL across the whole cache.
                                FilesContentCache folderCacheItem = cacheHead.FilesContentCache.FirstOrDefault(c => c.FileUrl.Equals(oldUrl));
                                if (folderCacheItem != null)
                                {
                                    UpdateFileContentCacheInDb(folderCacheItem, item);
                                }
                            }
                            // The subtree rename runs after the folder's own row is updated, and
                            // does nothing if the old folder has no head.
                            UpdateFileCacheInDB(item.FileUrl, oldUrl);
                        }
                    }
                    else
                    {
                        if (oldName != null)
                        {
                            string oldFileUrl = Path.Combine(item.FileUrl.Substring(0, item.FileUrl.LastIndexOf(item.Title)), oldName);
                            FilesContentCache cacheItem = LoadFilesContentCacheFromDB(oldFileUrl);
                            if (cacheItem != null)
                            {
                                UpdateFileContentCacheInDb(cacheItem, item);
                            }
                        }
                        else
                        {
                            FilesHeadCache cacheHead = LoadFilesHeadCacheFromDB(item.Parent.FileUrl, true);
                            if (cacheHead != null)
                            {
                                FilesContentCache itemCache = StorageItemToCacheItem(cacheHead.Id, item);
                                petaPocoDB?.Save(itemCache);
                            }
                        }
                    }
                    trans.Complete();
                }
            });
        }

        private void UpdateFileContentCacheInDb(FilesContentCache cacheContentItem, StorageItem item)
        {
            UpdateCacheItemByStorageItem(cacheContentItem, item);
            petaPocoDB?.Save(cacheContentItem);
        }

        /// <summary>
        /// Renames a cached folder subtree. Each child folder is renamed recursively before its own
        /// row is saved, every child's URL then has oldUrl replaced, and finally the head takes the
        /// new FolderUrl. Example: renaming /docs/Old to /docs/New turns child /docs/Old/Sub into
        /// /docs/New/Sub and moves Sub's head the same way.
        /// </summary>
        private void UpdateFileCacheInDB(string newUrl, string oldUrl)
        {
            FilesHeadCache cacheHeadTmp = LoadFilesHeadCacheFromDB(oldUrl, true);
            if (cacheHeadTmp == null)
            {
                return;
            }
            List<FilesContentCache> tmpList = LoadFilesContentCacheFromDB(cacheHeadTmp.Id);
            if (tmpList != null)
            {
                foreach (FilesContentCache item in tmpList)
                {
                    if (item.IsFolder)
                    {
                        string folderOldUrl = item.FileUrl;
                        // string.Replace swaps every occurrence of oldUrl in the URL, not only the
                        // prefix.
                        string folderNewUrl = item.FileUrl.Replace(oldUrl, newUrl);
                        UpdateFileCacheInDB(folderNewUrl, folderOldUrl);
                    }
                    item.FileUrl = item.FileUrl.Replace(oldUrl, newUrl);
                    petaPocoDB?.Save(item);
                }
            }
            cacheHeadTmp.FolderUrl = newUrl;
            petaPocoDB?.Save(cacheHeadTmp);
        }

        /// <summary>
        /// Builds a fresh row, so the caller's Save inserts it rather than updating an existing
        /// one.
        /// </summary>
        private FilesContentCache StorageItemToCacheItem(int cacheHeadId, StorageItem item)
        {
            FilesContentCache cacheItem = new FilesContentCache();
            UpdateCacheItemByStorageItem(cacheItem, item);
            cacheItem.FilesHeadId = cacheHeadId;
            return cacheItem;
        }

        /// <summary>
        /// Copies the fields that LoadFilesCacheFromDb reads back, plus Name from Title. View
        /// status and tags exist only for files, so folder rows keep their defaults.
        /// </summary>
        private void UpdateCacheItemByStorageItem(FilesContentCache cacheContentItem, StorageItem item)
        {
            cacheContentItem.FileUrl = item.FileUrl;
            cacheContentItem.Name = item.Title;
            cacheContentItem.IsFolder = item.IsFolder;
            cacheContentItem.Modified = item.Modified;
            cacheContentItem.Size = item.Size;
            cacheContentItem.CheckOutBy = item.CheckOutBy;
            cacheContentItem.CheckedOutLock = item.CheckedOutLock;
            cacheContentItem.IsSharedAsDrive = item.IsSharedAsDrive;
            cacheContentItem.IsShared = item.IsShared;
            cacheContentItem.WorkflowReferenceId = item.WorkflowReferenceId;
            cacheContentItem.FavoriteId = item.FavoriteId;
            cacheContentItem.TrackChangesReferenceId = item.TrackChangesReferenceId;

            if (item is FileItem fileItem)
            {
                cacheContentItem.ViewSuppotStatus = (int)fileItem.ViewSupportStatus;
                cacheContentItem.Tags = fileItem.Tags;
            }
        }
    }
}
