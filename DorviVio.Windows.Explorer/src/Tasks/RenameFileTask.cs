/*
 * Renames a file first on the server and then in local state. The server rename runs when the item
 * is online or has no online provider. A synced item is then renamed on disk through a sync task
 * resolved from the container, while an unsynced item only has its stored records renamed. A
 * rename record built at the start carries both the old and the new paths to whichever path runs.
 * On success, a server event is logged when the server returned an event id, and the UI item gets
 * the new URL and title by message.
 */
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common.Utils;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using System;
using System.IO;
using xs = DorviVio.Windows.Sync.Tasks.Local;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class RenameFileTask : FileActivityTask
    {
        protected static Logger Logger = LogManager.GetCurrentClassLogger();
        protected static object oLock = new object();

        protected IDriveFilesApi _driveFilesApi;
        protected IDbContextHelper _dbContextHelper;
        protected ILifetimeScope _resolver;
        protected string _rootPath;

        /// <summary>
        /// Gets a context from the helper on every access.
        /// </summary>
        protected DownloadsDbContext DownloadsDb
        {
            get { return _dbContextHelper.DownloadsDb(); }
        }

        public RenameFileTask(
            RenameFileActivityItem item,
            IDbContextHelper dbContextHelper,
            ILifetimeScope resolver,
            CommonService commonService,
            IDriveFilesApi driveFilesApi)
            : base(item)
        {
            _rootPath = commonService.RootPath;
            _dbContextHelper = dbContextHelper;
            _driveFilesApi = driveFilesApi;
            _resolver = resolver;
        }

        protected override void Process()
        {
            // If cancellation was requested before the task started, nothing is done.
            if (cancellationTokenSource.IsCancellationRequested) return;

            var item = Item as RenameFileActivityItem;
            if (item == null)
            {
                throw new ArgumentException("Item must be of RenameFileActivityItem!", "Item");
            }
            Logger.Info("newName: {0}, storageItem: {1}", item.NewName, item.StorageItem);

            bool success = false;
            string oldPath, oldParentPath;
            item.StorageItem.GetStorageItemPath(out oldPath, out oldParentPath);
            StorageItem tmpStorageItem = new StorageItem(item.NewName) { Parent = item.StorageItem.Parent };
            // The new URL replaces the trailing title of the old one. For example, a URL ending
            // "/docs/a.txt" with title "a.txt" and new name "b.txt" becomes one ending
            // "/docs/b.txt". This relies on the URL ending with the title.
            tmpStorageItem.FileUrl = (item.StorageItem.FileUrl.Substring(0, item.StorageItem.FileUrl.Length - item.StorageItem.Title.Length)
                + item.NewName);
            string newPath, newParentPath;
            tmpStorageItem.GetStorageItemPath(out newPath, out newParentPath);

            var storageSettings = item.StorageItem.Root.StorageInfo.ToStorageConfig();

            // Name and OldName join the storage name with the backslash form of the new and the
            // old path.
            var esFile = new ESFiles
            {
                Action = ESFiles.FILE_RENAME,
                FileAction = QueueFileAction.RenameFoldersFilesQueue,
                FileURL = tmpStorageItem.FileUrl,
                Name = Path.Combine(storageSettings.Name, newPath.Replace("/", @"\")),
                OldName = Path.Combine(storageSettings.Name, oldPath.Replace("/", @"\")),
                ServerCreationTime = DateTimeUtil.DateTimeToUnixTimestamp(item.StorageItem.ServerCreated.ToUniversalTime()),
                ServerLMT = DateTimeUtil.DateTimeToUnixTimestamp(item.StorageItem.ServerModified.ToUniversalTime()),
            };

            DorviVio.Windows.Common.SoapResults.EventIdSoapResult fileOperation = null;
            // Here a missing provider counts as online. A failed server rename ends the task with
            // no local change.
            if (item.IsOnlineProvider?.IsOnline ?? true)
            {
                fileOperation = _driveFilesApi.Rename(oldParentPath, oldPath, newPath).Result;

                success = fileOperation.IsSuccess;
                if (!success) return;

                // A non-empty background operation id is passed to ProcessOperation before any
                // local changes are made.
                if (fileOperation.BackgroundOperationId != Guid.Empty)
                {
                    ProcessOperation(fileOperation.BackgroundOperationId);
                }
            }

            // When offline, success stays false unless the synced local rename succeeds, so an
            // offline rename of an unsynced item updates the stored records but logs no event and
            // sends no message.
            if (DownloadsDb.FindOneSyncOptionsIsSyncedByUrl(item.StorageItem.FileUrl).IsSynced)
            {
                string oldFullPath = Path.Combine(_rootPath, item.StorageItem.RelativePath);
                string newFullPath = Path.Combine(_rootPath, ((StorageItem)item.StorageItem.Parent).RelativePath, item.NewName);

                success = RenameLocalItem(item, esFile);
            }
            else
            {
                // For unsynced items only the stored file records are moved from the old URL to
                // the new one.
                xs.RenameFileSyncTask.RenameAllFileInfo(esFile, DownloadsDb, item.StorageItem.FileUrl, tmpStorageItem.FileUrl, true);
            }

            if (success)
            {
                // A server event is recorded only when the server returned a positive event id.
                if (fileOperation?.EventId > 0)
                {
                    esFile.EventId = fileOperation.EventId ?? 0;
                    var evRecord = new ServerChangeEvent(esFile);
                    evRecord.EventTime = DateTime.UtcNow;
                    DownloadsDb.AddEvent(evRecord, true);
                }

                // The old title goes with the message along with the update to URL and title.
                Messenger.Default.Send(new UpdateStorageItemMessage(item.StorageItem, _item =>
                {
                    _item.FileUrl = tmpStorageItem.FileUrl;
                    _item.Title = item.NewName;
                }, item.StorageItem.Title));
            }
        }

        /// <summary>
        /// Builds a sync item that carries the rename record, resolves the file rename sync task
        /// with it, and reports whether DoRename returned SUCCESS.
        /// </summary>
        protected virtual bool RenameLocalItem(RenameFileActivityItem item, ESFiles esFile)
        {
            FileActivitySyncItem itm = new FileActivitySyncItem(typeof(Sync.Tasks.Remote.RenameFileSyncTask), item.StorageItem);
            itm.ESFile = esFile;
            Sync.Tasks.Remote.RenameFileSyncTask task = _resolver.Resolve<Sync.Tasks.Remote.RenameFileSyncTask>(new TypedParameter(typeof(FileActivitySyncItem), itm));
            var result = task.DoRename();
            return result == Sync.ViewModel.Sync.FileProcessResult.SUCCESS;
        }
    }
}
