/*
 * Creates a folder on the server under the parent of a folder item. When the parent location is
 * synced, it switches the activity to AddToSync. Non-folder items are ignored.
 */
using System;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using NLog;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class CreateFolderTask : FileActivityTask
    {
        private IDriveFilesApi _driveFilesApi;
        private IDbContextHelper _dbContextHelper;
        private static Logger Logger = LogManager.GetCurrentClassLogger();

        static object oLock = new object();
        public CreateFolderTask(FileActivityItem item, IDbContextHelper dbContextHelper, IDriveFilesApi driveFilesApi) : base(item)
        {
            _dbContextHelper = dbContextHelper;
            _driveFilesApi = driveFilesApi;
        }

        protected override void Process()
        {
            if (Item.StorageItem.IsFolder)
            {
                string relPath, storagePath; StorageInfo si;
                Item.StorageItem.GetStorageItemPath(out relPath, out storagePath, out si);

                var folderName = Item.StorageItem.Title;

                // A child of the root is created at the storage root, so the relative path is
                // emptied; otherwise the parent's own path is used to build the parent path.
                if (Item.StorageItem.Parent is FileActivity.ViewModel.Main.RootItem)
                {
                    relPath = "";
                }
                else
                {
                    Item.StorageItem.Parent.GetStorageItemPath(out relPath, out storagePath, out si);
                }

                var parentPath = StorageSoapHandler.GetStoragePath(relPath, si);


                // Blocks until the server creates the folder. A failure surfaces as an
                // AggregateException from Wait and stops the task before the database is read.
                _driveFilesApi.CreateFolder(si.Name, parentPath, folderName).Wait();

                var downloadsDb = _dbContextHelper.DownloadsDb();
                // The sync state of the parent path decides what follows; when the parent is not
                // synced, the action stays unchanged.
                var syncOptions = downloadsDb.FindOneSyncOptionsIsSyncedByUrl(parentPath, false);
                if (syncOptions.IsSynced)
                {
                    // When the result is not matched, a record for the parent path is added with
                    // IsSynced false.
                    if (!syncOptions.IsMatched)
                    {
                        downloadsDb.AddSyncOptions(new SyncOptions
                        {
                            FileUrl = parentPath,
                            IsFolder = true,
                            IsSynced = false
                        });
                    }

                    // The item's action is changed so it is handled as an add-to-sync activity.
                    Item.Action = FileActivityAction.AddToSync;
                }

                // An item without a URL gets a storage path of its own.
                if (string.IsNullOrEmpty(Item.StorageItem.FileUrl))
                {
                    Item.StorageItem.GetStorageItemPath(out relPath, out storagePath, out si);
                    Item.StorageItem.FileUrl = StorageSoapHandler.GetStoragePath(relPath, si);
                }
            }
        }
    }
}
