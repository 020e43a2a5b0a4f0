/*
 * Marks one or many storage items for local sync and prepares disk and database state before a
 * sync run starts. Process pauses the file activity handler. For each item under a root that has
 * storage info, it checks free disk space against server sizes, records sync options and folder
 * settings in the downloads database, and creates missing local folders. The finally block saves
 * the database once and runs the sync-now command on the processed items, so work already done is
 * kept when an item fails. UI overlay updates are then queued on the dispatcher, and the collected
 * per-item errors are thrown as one exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Threading;
using GalsaRio.Common;
using System.Windows.Input;
using System.Linq;
using System.IO;


namespace DorviVio.Windows.Explorer.Tasks
{
    public class AddToSyncTask : FileActivityTask
    {
        private IFileActivityHandler _fileActivityHandler;
        private readonly IDbContextHelper _dbContextHelper;
        private readonly CommonService _commonService;
        private readonly Dispatcher _dispatcher;
        private IMessenger _messenger;
        private IApiVersionProvider _apiVersionProvider;
        private IDriveFilesApi _driveFilesApi;
        private ICommand _syncNowCommand;
        /// <summary>
        /// Process reads this once into a local, so every change in the loop and the final
        /// SaveChanges go through the same reference.
        /// </summary>
        private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();
        private string RootPath => _commonService.RootPath;

        public AddToSyncTask(FileActivityItem item, ILifetimeScope resolver, Dispatcher dispatcher, IDriveFilesApi driveFilesApi, IMessenger messenger, IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper, CommonService commonService,
            IApiVersionProvider apiVersionProvider) :
            base(item)
        {
            _fileActivityHandler = fileActivityHandler;
            _dbContextHelper = dbContextHelper;
            _commonService = commonService;
            _dispatcher = dispatcher;
            _messenger = messenger;
            _driveFilesApi = driveFilesApi;
            _apiVersionProvider = apiVersionProvider;
            // The sync-now command is resolved here so Process can run it on the processed items
            // in its finally block.
            _syncNowCommand = resolver.Resolve<SyncNowCommand>();
        }

        protected override void Process()
        {
            Item.ProgressPercent = 0;
            // A multi-item activity supplies its own list, a single item becomes a one-element
            // list, and a null Item ends the task with progress at 0.
            List<StorageItem> items = null;
            if (Item is MultiItemsFileActivityItem multiItem)
            {
                items = multiItem.StorageItems;
            }
            else if (Item != null)
            {
                items = new List<StorageItem>(new[] { Item.StorageItem });
            }
            else
            {
                return;
            }

            var itemsCount = items.Count;
            // This is each item's share of the progress bar. With 4 items each share is 25, so
            // after the second item (i = 1) progress is 50. With an empty list the value is
            // infinite but unused, because the loop body never runs.
            var progress = 100 / (float)itemsCount;

            // Holds the messages of FileActivityExceptions from single items; they do not stop the
            // loop and are thrown together at the end.
            var exceptions = new List<string>();
            var itemsToSyncEx = items;

            // Holds only the items that passed every step; just these get the sync-now command and
            // overlay updates.
            var processedItems = new List<object>();
            // The handler stays paused for the whole loop. It is resumed in finally, whatever
            // exception leaves the loop.
            _fileActivityHandler.Pause();
            var downloadsDb = DownloadsDb;
            try
            {
                var esRootPath = RootPath;
                for (int i = 0; i < itemsToSyncEx.Count; i++)
                {

                    var item = itemsToSyncEx[i];

                    // Items not under a root with storage info are skipped silently, with no
                    // progress update and no error.
                    if (item.Root is RootItem root && root.StorageInfo != null)
                    {
                        bool isProcessed = false;
                        try
                        {
                            // Throws FileActivityException when the item cannot be sized or does
                            // not fit on the drive. The catch below handles it, so nothing is
                            // recorded for this item.
                            CheckFreeSpace(esRootPath, item);

                            // Cancellation is checked after the server size check and before any
                            // database change, so a cancel here leaves the current item untouched.
                            if (cancellationTokenSource.IsCancellationRequested)
                            {
                                break;
                            }

                            // Items already synced skip the registration block. Folders among them
                            // still get their local directory and the marking of their descendants
                            // below.
                            var syncOptions = downloadsDb.FindOneSyncOptionsIsSyncedByUrl(item.FileUrl, false);
                            if (!syncOptions.IsSynced)
                            {
                                // A matched record is updated in place; otherwise a new record is
                                // added that is already synced and flagged as just added.
                                if (syncOptions.IsMatched)
                                {
                                    if (!syncOptions.IsSynced)
                                    {
                                        syncOptions.IsJustAddedToSync = true;
                                    }

                                    syncOptions.IsSynced = true;
                                }
                                else
                                {
                                    downloadsDb.AddSyncOptions(new SyncOptions
                                    {
                                        FileUrl = item.FileUrl,
                                        IsFolder = item is FolderItem,
                                        IsSynced = true,
                                        IsJustAddedToSync = true
                                    }, false);
                                }

                                // A folder also needs a Files row keyed by its relative path,
                                // which is added with server times as Unix timestamps when none
                                // exists, and folder settings of its own.
                                if (item is FolderItem)
                                {
                                    var ef = downloadsDb.FindOneFileByName(item.RelativePath);

                                    if (ef == null)
                                    {
                                        ef = new Files
                                        {
                                            Name = item.RelativePath,
                                            FileName = item.Title,
                                            FileURL = item.FileUrl,
                                            IsFolder = true,
                                            ServerCreationTime = GalsaRio.Common.Utils.DateTimeUtil.DateTimeToUnixTimestamp(item.Created.ToUniversalTime()),
                                            ServerLMT = GalsaRio.Common.Utils.DateTimeUtil.DateTimeToUnixTimestamp(item.Modified.ToUniversalTime()),
                                            ServerSize = item.Size,
                                        };
                                        downloadsDb.AddFile(ef, false);
                                    }

                                    // The root item is registered under its storage URL rather
                                    // than its own file URL; the same rule picks the parent's URL
                                    // for files below.
                                    var folderUrl = item == root && root.StorageInfo != null ? root.StorageInfo.Url : item.FileUrl;
                                    // The folder is recorded with force-sync set, the earliest
                                    // possible last sync time and no last event id.
                                    downloadsDb.AddFolderSettings(new FolderSettings
                                    {
                                        FolderUrl = folderUrl,
                                        IsForceSync = true,
                                        LastSyncTime = DateTime.MinValue,
                                        LastEventId = null
                                    }, false);
                                }
                                else if (item.Parent != null)
                                {
                                    var folderUrl = item.Parent == root && root.StorageInfo != null ? root.StorageInfo.Url : item.Parent.FileUrl;
                                    downloadsDb.AddFolderSettings(new FolderSettings
                                    {
                                        FolderUrl = folderUrl,
                                        IsForceSync = true,
                                        LastSyncTime = DateTime.MinValue,
                                        LastEventId = null
                                    }, false);
                                }
                            }

                            if (item is FolderItem)
                            {
                                // If the local folder under the sync root is missing, it is
                                // created, even for items that were already synced.
                                var esPathToCreate = item.RelativePath;
                                var fsPathToCreate = System.IO.Path.Combine(esRootPath, esPathToCreate);
                                if (!System.IO.Directory.Exists(fsPathToCreate))
                                {
                                    // The path is listed as in progress while it is created and
                                    // its times are set. It is removed in finally even if creation
                                    // fails.
                                    FilesInProgressUtil.Instance.AddFileInProgress(esPathToCreate);
                                    try
                                    {
                                        System.IO.Directory.CreateDirectory(fsPathToCreate);

                                        // The local folder gets the server's modified and created
                                        // times, then the item's Modified is read back from disk
                                        // so it matches what the file system stored.
                                        FSUtil.SetTime(fsPathToCreate,
                                            DateTimeUtil.DateTimeToUnixTimestamp(item.ServerModified),
                                            DateTimeUtil.DateTimeToUnixTimestamp(item.ServerCreated), true);

                                        var di = new System.IO.DirectoryInfo(fsPathToCreate);
                                        item.Modified = di.LastWriteTime;
                                    }
                                    finally
                                    {
                                        FilesInProgressUtil.Instance.RemoveFileInProgress(esPathToCreate);
                                    }
                                }

                                // Every stored sync option under the folder is marked synced, and
                                // records not yet synced are flagged as just added. Appending the
                                // separator keeps a sibling such as Docs2 from matching a folder
                                // Docs.
                                var DBitems = downloadsDb.FindAllSyncOptionsStartsWith(item.FileUrl + root.StorageInfo.PathSeparator).ToList();

                                DBitems.ForEach(cso =>
                                {
                                    if (!cso.IsSynced)
                                    {
                                        cso.IsJustAddedToSync = true;
                                    }

                                    cso.IsSynced = true;
                                });
                            }

                            // Reached only when no FileActivityException was thrown; any other
                            // exception type leaves the loop and goes to finally.
                            isProcessed = true;
                        }
                        catch (FileActivityException ex)
                        {
                            Logger.Error(ex);
                            exceptions.Add(ex.Message);
                        }

                        // Progress advances even when the item failed.
                        Item.ProgressPercent = Convert.ToInt32((i + 1) * progress);

                        if (isProcessed)
                        {
                            processedItems.Add(item);
                        }

                        // A cancel after an item ends the loop; the items processed so far are
                        // still saved and synced.
                        if (cancellationTokenSource.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                }
            }
            finally
            {
                _fileActivityHandler.Resume();
                // All database additions and updates from the loop are saved here in one call,
                // before the sync-now command runs.
                downloadsDb.SaveChanges();
                _messenger.Send(new ClearOverlayCacheMessage());

                // Receives the list of processed items, which may be empty.
                _syncNowCommand?.Execute(processedItems);
            }

            // Overlay and selection changes touch UI objects, so they are queued on the
            // dispatcher. The queued work is not awaited and may run after the exception below is
            // thrown.
            _dispatcher.InvokeAsync(() =>
            {
                foreach (StorageItem item in processedItems)
                {
                    item.UpdateOverlayIcon(false);
                    item.IsSelected = false;

                    item.Parent?.UpdateOverlayIcon(false, false);
                    _messenger.Send(new UpdateStorageItemMessage(item, storageItem => { }));
                    _messenger.Send(new AddToSyncMessage(item));
                }
            });


            // All failures are reported as one FileActivityException with one message per line,
            // after the successful items have been saved and queued.
            if (exceptions.Count > 0)
            {
                throw new FileActivityException(string.Join("\n", exceptions));
            }
        }

        /// <summary>
        /// Throws FileActivityException when the item's server size plus the configured minimum
        /// free space is more than the free space on the drive of the nearest existing local
        /// folder. Items that are neither folders nor files with a parent are not checked.
        /// </summary>
        private void CheckFreeSpace(string esFolder, StorageItem selectedItem)
        {
            var folderPath = string.Empty;
            if (selectedItem is FolderItem)
            {
                folderPath = Path.Combine(esFolder, selectedItem.RelativePath);
            }
            else if (selectedItem is FileItem && selectedItem.Parent != null)
            {
                folderPath = Path.Combine(esFolder, selectedItem.Parent.RelativePath);
            }
            else
            {
                return;
            }

            // Walks up the parents until a local folder exists. For folder a/b/c where only a
            // exists: a/b/c is missing, then a/b is missing, then a is found. If no ancestor
            // exists, the last path tried is kept.
            if (!Directory.Exists(folderPath))
            {
                var parent = selectedItem.Parent;
                while (parent != null && !Directory.Exists(folderPath))
                {
                    folderPath = Path.Combine(esFolder, parent.RelativePath);
                    parent = parent.Parent;
                }
            }

            var minFreeSpace = _commonService.MinFreeSpace;

            // If free space cannot be read for the path, the check is skipped and the item passes.
            if (WinApiProvider.DriveFreeBytes(folderPath, out var driveFreeSpace))
            {
                var driveItem = selectedItem.Root;
                if (selectedItem is FolderItem)
                {
                    bool gotFolderSize = false;
                    ulong folderSize = 0;

                    // With this API version the server reports the folder size. The size comes
                    // either at once or through an operation id that ProcessOperation follows. A
                    // size that cannot be obtained, an unfinished operation or a non-numeric
                    // result all end in an error.
                    if (_apiVersionProvider.IsVersion_8_0_1())
                    {
                        var getFolderSizeResult = _driveFilesApi.GetFolderSize(driveItem.Title, selectedItem.FileUrl)
                            .Result;

                        if (getFolderSizeResult.IsSuccess && getFolderSizeResult.OperationId.HasValue &&
                            getFolderSizeResult.OperationId.Value != Guid.Empty)
                        {
                            var proccessResult = ProcessOperation(getFolderSizeResult.OperationId.Value);
                            if (proccessResult.IsFinished)
                            {
                                gotFolderSize = ulong.TryParse(proccessResult.Result, out folderSize);
                            }
                        }
                        else if (getFolderSizeResult.IsSuccess && getFolderSizeResult.Result.HasValue)
                        {
                            folderSize = (ulong)getFolderSizeResult.Result.Value;
                            gotFolderSize = true;
                        }

                        if (!gotFolderSize)
                        {
                            throw new FileActivityException($"Cannot get folder size '{selectedItem.Title}'.");
                        }
                    }
                    else
                    {
                        // Otherwise the size is the sum of ServerSize over the files GetFiles
                        // returns for the folder, blocking on the API task.
                        var files = _driveFilesApi.GetFiles(driveItem.Title, selectedItem.FileUrl).Result.Files;
                        if (files == null)
                        {
                            throw new FileActivityException($"Folder not found '{selectedItem.Title}'.");
                        }

                        foreach (var f in files)
                        {
                            folderSize += (ulong)f.ServerSize;
                        }
                    }

                    // Example: a 5 GB folder with a 1 GB minimum and 5.5 GB free gives 6 GB > 5.5
                    // GB, so the folder is refused.
                    if (folderSize + minFreeSpace > driveFreeSpace)
                    {
                        throw new FileActivityException($"There is no enough space to sync '{selectedItem.Title}'.");
                    }
                }
                else if (selectedItem is FileItem)
                {
                    // Files are sized from GetFileInfo; a missing or failed result is reported as
                    // not found before any size comparison.
                    var getFileInfoResult = _driveFilesApi.GetFileInfo(driveItem.Title, selectedItem.FileUrl).Result;
                    if (getFileInfoResult == null || !getFileInfoResult.IsSuccess || getFileInfoResult.Result == null)
                    {
                        throw new FileActivityException($"File not found '{selectedItem.Title}'.");
                    }
                    else if ((ulong)(getFileInfoResult.Result.ServerSize + (long)minFreeSpace) > driveFreeSpace)
                    {
                        throw new FileActivityException($"There is no enough space to sync '{selectedItem.Title}'.");
                    }
                }
            }
        }
    }
}
