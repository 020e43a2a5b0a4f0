/*
 * Downloads a storage file so it can be opened, checks it out on the server first when eligible,
 * and hands it to the opened-files handler once the base download task reports completion.
 * DownloadFile chooses, per call, among three paths: refresh only the checkout state (reopen),
 * open an existing local copy while offline, or compare local and server timestamps and sizes to
 * decide whether to download. The download itself runs on a worker task that the calling thread
 * polls every 100 ms, passing any cancellation on to it. On success a checkout made by this open
 * is saved to the downloads database, and on failure a finally block undoes it. InvokeFinished
 * opens the file only when the item ended as Completed.
 */
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Properties;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Common.Utils;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Path = System.IO.Path;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class OpenStorageFileTask : DownloadStorageFileTask
    {
        private static Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Extensions read from application settings; a file whose extension matches one of them,
        /// ignoring case, can be checked out on open.
        /// </summary>
        private readonly string[] FileTypesForCheckOut;

        private IOpenedFilesHandler _openedFilesHandler;
        private IDbContextHelper _dbContextHelper;
        private IDriveFilesApi _driveFilesApi;
        protected SyncCommonService _syncCommonService = null;
        protected ILifetimeScope _resolver;

        public OpenStorageFileTask(FileActivityItem item,
            IOpenedFilesHandler openedFilesHandler,
            IDbContextHelper dbContextHelper,
            SyncCommonService syncCommonService,
            CommonService commonService,
            ILifetimeScope resolver,
            SoapManager soapManager, IDriveFilesApi driveFilesApi)
            : base(item, dbContextHelper, commonService,
            soapManager)
        {
            _openedFilesHandler = openedFilesHandler;
            _dbContextHelper = dbContextHelper;
            _driveFilesApi = driveFilesApi;
            _syncCommonService = syncCommonService;
            _resolver = resolver;
            FileTypesForCheckOut = Properties.Settings.Default.FileTypesForCheckOut.Cast<string>().ToArray();
        }


        /// <summary>
        /// The file is handed to the opener only after the base has finished and the status is
        /// Completed, so cancelled or faulted downloads never open.
        /// </summary>
        protected override void InvokeFinished()
        {
            base.InvokeFinished();

            if (Item.Status == FileActivityStatus.Completed)
            {
                _openedFilesHandler.RunOpenFileTask(Item.StorageItem, Item.LocalPath, Item.Parameters);
            }
        }

        /// <summary>
        /// Prepares the file for opening and downloads it when needed. Results go into the
        /// OpenFileParameters attached to Item, so the opener sees whether the file was checked out
        /// and whether the local copy is newer. Throws FileActivityException when the drive is
        /// missing, the download fails or the resulting file is missing.
        /// </summary>
        protected override void DownloadFile(FileDownloadInfo fileInfo)
        {
            OpenFileParameters openFileParameters = Item.Parameters as OpenFileParameters;
            // Items without OpenFileParameters get a fresh instance, so later steps can always
            // write flags to it.
            if (openFileParameters == null)
            {
                openFileParameters = new OpenFileParameters();
                Item.Parameters = openFileParameters;
            }
            else if (openFileParameters.IsFileReopen)
            {
                // A reopen only refreshes the checkout flag and the item's checkout owner and lock
                // from the server, then returns without downloading.
                var fileExt = Path.GetExtension(fileInfo.LocalPath) ?? "";
                openFileParameters.IsFileTypeForCheckOut = FileTypesForCheckOut.ToList()
                    .Exists(e => e.Equals(fileExt, StringComparison.InvariantCultureIgnoreCase));

                try
                {
                    // The root is cast to StorageItem for its Title, which is passed as the
                    // storage name; .Result blocks and wraps task failures in an
                    // AggregateException.
                    var fiRes = _driveFilesApi.GetFileInfo(((StorageItem)Item.StorageItem.Root).Title, Item.StorageItem.FileUrl).Result;
                    if (fiRes.Result != null)
                    {
                        Item.StorageItem.CheckOutBy = fiRes.Result.CheckOutBy;
                        Item.StorageItem.CheckedOutLock = fiRes.Result.CheckedOutLock;
                    }
                }
                catch (SoapHandlerException shex)
                {
                    logApiError(shex);
                }
                catch (AggregateException ex)
                {
                    // logApiError always returns true, so SoapHandlerException inner exceptions
                    // are logged and swallowed, while any other inner exception makes Handle
                    // rethrow.
                    ex.Handle(_ex =>
                    {
                        return _ex is SoapHandlerException shex && this.logApiError(shex);
                    });
                }

                return;
            }

            var rootItem = Item.StorageItem.Root;

            // Storage settings are looked up only for Storage and SharedStorage roots; any other root gives
            // null, which is allowed only when opening a local file.
            var storageSettings = ((rootItem != null) && ((rootItem.Type == RootItemType.Storage) || (rootItem.Type == RootItemType.SharedStorage)))
                ? GalsaRio.Common.Config.SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance.Storages.Find(s => s.Name == ((StorageItem)rootItem).Title)
                : null;

            if (storageSettings == null && !openFileParameters.IsOpenLocalFile)
            {
                throw new FileActivityException(string.Format(Resources.LocaleStrings.Instance.StringErrorOpenFileCannotFindDrive, Item.StorageItem.RelativePath));
            }

            // success drives both the undo in the finally block and the final file checks.
            // isCheckedOutByOpen marks a checkout made by this call, which is the only kind that
            // gets saved or undone.
            bool success = false;
            bool isCheckedOutByOpen = false;
            bool isOpenedCheckout = false;

            try
            {
                var downloadsDb = _dbContextHelper.DownloadsDb();
                var esFile = downloadsDb.FindOneFileByName(Item.StorageItem.RelativePath);
                var syncOpt = downloadsDb.FindOneSyncOptionsIsSyncedByUrl(Item.StorageItem.FileUrl);
                bool fileIsSynced = syncOpt.IsSynced;
                // The stored flag from an earlier open is used only when a sync options record
                // matched the URL; otherwise it starts false.
                bool checkOutBeforeOpen = syncOpt.IsMatched ? syncOpt.CheckedOutByOpen : false;
                GetFileInfoSoapResult fiRes = null;

                // An item that is already checked out skips the checkout step below.
                isOpenedCheckout = Item.StorageItem.IsCheckedOut;
                string checkedOutBy = null;
                bool checkedOutLock = false;

                var fileExt = Path.GetExtension(fileInfo.LocalPath) ?? "";
                openFileParameters.IsFileTypeForCheckOut = FileTypesForCheckOut.ToList()
                    .Exists(e => e.Equals(fileExt, StringComparison.InvariantCultureIgnoreCase));

                Logger.Info(" +++++ File extension - {0}, IsFileTypeForCheckOut - {1}", fileExt, openFileParameters.IsFileTypeForCheckOut);

                // Checkout needs a listed extension, a non-local open, a storage that supports
                // versioning and checkout, no existing checkout and no web edit. IsOpenLocalFile
                // is tested before storageSettings is dereferenced, and for non-local opens the
                // earlier throw guarantees storageSettings is non-null.
                if (openFileParameters.IsFileTypeForCheckOut && !openFileParameters.IsOpenLocalFile
                    && storageSettings.VersioningSupported && storageSettings.CheckOutSupported && !isOpenedCheckout
                    && !openFileParameters.IsWebEdit)
                {
                    // A missing online provider counts as offline here.
                    if (Item.IsOnlineProvider?.IsOnline ?? false)
                    {
                        Logger.Info(" +++++ Checking out file - {0}...", fileInfo.LocalPath);
                        try
                        {
                            fiRes = _driveFilesApi.CheckOutFile(storageSettings.Name, fileInfo.ServerPath).Result;
                        }
                        catch (SoapHandlerException shex)
                        {
                            // handleApiError turns one specific error code into a result that
                            // carries it, so the open goes on without a checkout; any other error
                            // is rethrown.
                            if (!handleApiError(shex, ref fiRes))
                            {
                                throw;
                            }
                        }
                        catch (AggregateException ex)
                        {
                            ex.Handle(_ex =>
                            {
                                return _ex is SoapHandlerException shex && this.handleApiError(shex, ref fiRes);
                            });
                        }

                        // A substituted result has a non-zero ErrorCode, so the checkout flags
                        // stay unset and the file still opens. On success the checkout owner and
                        // lock go to the synced record and, by message, to the UI item.
                        if (fiRes.ErrorCode == 0)
                        {
                            checkedOutBy = fiRes?.Result?.CheckOutBy;
                            checkedOutLock = fiRes?.Result.CheckedOutLock ?? false;
                            if (fileIsSynced && esFile != null)
                            {
                                esFile.CheckedOutBy = checkedOutBy;
                                esFile.CheckedOutLock = checkedOutLock;
                            }

                            Messenger.Default.Send(new UpdateStorageItemMessage(Item.StorageItem, item =>
                            {
                                item.CheckOutBy = checkedOutBy;
                                item.CheckedOutLock = checkedOutLock;
                            }));

                            isCheckedOutByOpen = true;
                            checkOutBeforeOpen = true;
                        }
                    }
                    else
                    {
                        // Offline with a file eligible for checkout: an existing local copy is
                        // opened as it is, keeping the stored checkout flag; without a local copy
                        // the open fails.
                        if (File.Exists(fileInfo.LocalPath))
                        {
                            openFileParameters.WasCheckedOut = checkOutBeforeOpen;
                            return;
                        }

                        throw new FileNotFoundException("File not exist!", fileInfo.LocalPath);
                    }
                }

                ESFiles file = null;
                bool needDownload = true;
                var fileServerPath = fileInfo.ServerPath;
                // A server path that does not already start with the storage URL (ignoring case)
                // gets it as a prefix, so URL U and path P give U followed by P.
                if (storageSettings?.Url != null && !fileServerPath.StartsWith(storageSettings.Url, StringComparison.InvariantCultureIgnoreCase))
                {
                    fileServerPath = storageSettings.Url + fileServerPath;
                }

                // A synced file reuses its existing record and checks for changes through the sync
                // service. Otherwise a new record is built from the item's metadata and only the
                // local file on disk is compared.
                if (fileIsSynced && esFile != null)
                {
                    file = esFile;

                    // Opening is refused while the file has a conflict record.
                    if (downloadsDb.ExistsConflictFile(esFile.Name))
                    {
                        throw new Exception("File is in Conflict state, please resolve conflict and try again.");
                    }

                    long serverLM = DateTimeUtil.DateTimeToUnixTimestamp(Item.StorageItem.ServerModified.ToUniversalTime());
                    long serverSize = Item.StorageItem.ServerSize;
                    // After a checkout, the server time and size from its result replace the
                    // cached item values.
                    if (isCheckedOutByOpen)
                    {
                        if (fiRes?.Result != null)
                        {
                            serverLM = fiRes.Result.ServerTime;
                            serverSize = fiRes.Result.ServerSize;
                        }
                    }

                    var serverChanged = _syncCommonService.CheckServerChangingInLSI(Item.StorageItem.RelativePath, serverSize, serverLM, esFile);
                    needDownload = serverChanged;
                    if (serverChanged)
                    {
                        // When the server changed, the file is downloaded only if the local copy
                        // is older than the server time. For example, local 10:00 and server 09:00
                        // give no download and IsLocalFileNewer true.
                        needDownload = fileInfo.LastModified < DateTimeUtil.DateTimeFromUnixTimestamp(serverLM).ToLocalTime();
                        openFileParameters.IsLocalFileNewer = !needDownload;
                    }
                }
                else
                {
                    file = new ESFiles
                    {
                        FileName = Item.StorageItem.Title,
                        FileURL = fileServerPath,
                        IsFolder = false,
                        Name = Item.StorageItem.RelativePath,
                        ServerLMT = DateTimeUtil.DateTimeToUnixTimestamp(Item.StorageItem.Modified.ToUniversalTime()),
                        ServerSize = Item.StorageItem.Size,
                        CheckedOutBy = checkedOutBy,
                        CheckedOutLock = checkedOutLock
                    };

                    FileInfo localFile = new FileInfo(fileInfo.LocalPath);
                    if (localFile.Exists)
                    {
                        // An unsynced local copy that matches both server time and size is used as
                        // it is. On a mismatch it is downloaded only if it is older; otherwise it
                        // is flagged as newer, unless a local file is being opened.
                        needDownload = localFile.LastWriteTime != Item.StorageItem.ServerModified || localFile.Length != Item.StorageItem.ServerSize;
                        if (needDownload)
                        {
                            needDownload = localFile.LastWriteTime < Item.StorageItem.ServerModified;
                            if (!openFileParameters.IsOpenLocalFile)
                            {
                                openFileParameters.IsLocalFileNewer = !needDownload;
                            }
                        }
                    }
                }

                // Server timestamps and size from a successful checkout are written back to the
                // item and to fileInfo.Size before downloading.
                if (fiRes?.ErrorCode == 0)
                {
                    if (fiRes?.Result != null)
                    {
                        Item.StorageItem.ServerCreated = DateTimeUtil.DateTimeFromUnixTimestamp(fiRes.Result.ServerCreationTime).ToLocalTime();
                        Item.StorageItem.ServerModified = DateTimeUtil.DateTimeFromUnixTimestamp(fiRes.Result.ServerTime).ToLocalTime();
                        Item.StorageItem.ServerSize = fiRes.Result.ServerSize;
                        fileInfo.Size = fiRes.Result.ServerSize;
                    }
                }

                // A missing local file forces a download even when the comparisons found none was
                // needed.
                if (needDownload || !File.Exists(fileInfo.LocalPath))
                {
                    file.EventSource = 200;
                    file.Action = 5;
                    file.FileAction = QueueFileAction.ReopenFoldersFilesQueue;

                    // cTokenSource is cancelled only by the polling loop below, when the base
                    // cancellationTokenSource is cancelled.
                    var cTokenSource = new CancellationTokenSource();
                    var task = Task.Run(() => {

                        GalsaRio.Log.Logger.SetCurrentThreadName("qihTask");

                        // Only paths under rootPath are handled, since file.Name is resolved
                        // relative to it.
                        if (!fileInfo.LocalPath.StartsWith(rootPath))
                        {
                            throw new FileActivityException($"Cannot handle local path - {fileInfo.LocalPath}");
                        }

                        var arr = file.Name.Split('\\');
                        var foldersToProtect = new System.Collections.Generic.List<string>();
                        // Walks up the parents of file.Name, skipping the first segment; for
                        // example "A\B\C\f.txt" checks "A\B\C" and then "A\B". Missing folders are
                        // inserted at the front so they are created parent first, and each is
                        // marked as in progress.
                        for (int i = arr.Length - 1; i > 1; i--)
                        {
                            string path = string.Join("\\", arr.Take(i));
                            if (!Directory.Exists(Path.Combine(rootPath, path)))
                            {
                                foldersToProtect.Insert(0, path);
                                DorviVio.Windows.Common.Utils.FilesInProgressUtil.Instance.AddFileInProgress(path);
                            }
                        }

                        foreach (string path in foldersToProtect)
                        {
                            Directory.CreateDirectory(Path.Combine(rootPath, path));
                        }

                        DorviVio.Windows.Common.Utils.FilesInProgressUtil.Instance.AddFileInProgress(file.Name);

                        try
                        {
                            // When offline nothing is downloaded, and success then depends on the
                            // status the item already has.
                            if (Item.IsOnlineProvider?.IsOnline ?? false)
                            {
                                DoDownload(fileInfo, file);
                            }
                        }
                        finally
                        {
                            // This finally block clears every in-progress mark set above, even
                            // when the download throws.
                            foreach (string path in foldersToProtect)
                            {
                                DorviVio.Windows.Common.Utils.FilesInProgressUtil.Instance.RemoveFileInProgress(path);
                            }
                            DorviVio.Windows.Common.Utils.FilesInProgressUtil.Instance.RemoveFileInProgress(file.Name);
                        }

                    }, cTokenSource.Token);

                    Item.ProgressPercent = 0;

                    // Blocks the calling thread, polling every 100 ms until the worker task ends.
                    while (!task.IsCompleted && !task.IsCanceled)
                    {
                        if (cancellationTokenSource.Token.IsCancellationRequested)
                        {
                            cTokenSource.Cancel();
                        }

                        Thread.Sleep(100);
                    }

                    // The status is set from the task outcome; a faulted task stores its exception
                    // message.
                    if (task.IsCanceled)
                    {
                        Item.Status = FileActivityStatus.Cancelled;
                    }

                    if (task.IsFaulted)
                    {
                        Item.Status = FileActivityStatus.Failed;
                        if (task.Exception != null)
                        {
                            Item.ErrorMessage = GetExceptionMessage(task.Exception);
                        }
                    }

                    // Failed can also come from the base download itself. It is rethrown as
                    // FileActivityException, with a fallback message when none was stored.
                    if (Item.Status == FileActivityStatus.Failed)
                    {
                        if (string.IsNullOrEmpty(Item.ErrorMessage))
                        {
                            Item.ErrorMessage = "Unexpected error while downloading file!";
                        }

                        throw new FileActivityException(Item.ErrorMessage);
                    }
                    else 
                    {
                        // Success requires Completed; a cancelled or still-canceling item leaves
                        // success false, which triggers the undo below.
                        success = Item.Status == FileActivityStatus.Completed;

                        Logger.Debug("success: {0}, Item: Status - {1}, Progress - {2}", success, Item.Status, Item.ProgressPercent);
                        // The item is marked as just downloaded in the UI only after both the task
                        // and the status completed.
                        if (task.IsCompleted && success)
                        {
                            Messenger.Default.Send(new UpdateStorageItemMessage(Item.StorageItem, item =>
                            {
                                item.IsJustDownloaded = true;
                            }));
                        }
                    }
                }
                else
                {
                    // When no download is needed, the open counts as a success.
                    success = true;
                }
                
                // A checkout made by this open is saved. The download record gets the owner and
                // lock, the sync options record for the URL is added or updated with
                // CheckedOutByOpen, and then the overlay caches are refreshed.
                if (isCheckedOutByOpen && success)
                {
                    // The database context and the record are fetched again instead of reusing the
                    // ones read before the download.
                    downloadsDb = _dbContextHelper.DownloadsDb();
                    esFile = downloadsDb.FindOneFileByName(Item.StorageItem.RelativePath);

                    if (esFile != null)
                    {
                        Logger.Info(" +++++ Updating download files for checked out file - {0}...", fileInfo.LocalPath);
                        try
                        {
                            downloadsDb.UpdateFile((Files)esFile, f =>
                            {
                                f.CheckedOutBy = file.CheckedOutBy;
                                f.CheckedOutLock = file.CheckedOutLock;
                            });
                        }
                        catch (Exception ex)
                        {
                            // A failed record update is only logged and does not undo the
                            // checkout.
                            Logger.Warn(ex);
                        }
                    }

                    syncOpt = downloadsDb.FindOneSyncOptionsIsSyncedByUrl(Item.StorageItem.FileUrl);
                    if (!syncOpt.IsMatched)
                    {
                        syncOpt = new SyncOptions
                        {
                            FileUrl = Item.StorageItem.FileUrl,
                            IsSynced = syncOpt.IsSynced,
                            CheckedOutByOpen = checkOutBeforeOpen
                        };
                        downloadsDb.AddSyncOptions(syncOpt);
                    }
                    else
                    {
                        downloadsDb.UpdateSyncOptions(syncOpt, so => so.CheckedOutByOpen = checkOutBeforeOpen);
                    }

                    Messenger.Default.Send(new ClearOverlayCacheMessage());
                    Messenger.Default.Send(new UpdateOverlayMessage(Item.StorageItem));
                }
            }
            finally
            {
                // Runs on every exit from the try, including exceptions and early returns. Only a
                // checkout made by this call is undone, and a failed undo is logged, not thrown.
                if (!success)
                {
                    if (isCheckedOutByOpen)
                    {
                        try
                        {
                            Logger.Info(" +++++ Undoing checkout file - {0}...", fileInfo.LocalPath);
                            // Falls back to the root title when storageSettings is null.
                            _driveFilesApi.UndoCheckOutFile(storageSettings?.Name ?? ((StorageItem)Item.StorageItem.Root)?.Title, fileInfo.ServerPath).Wait();

                            Messenger.Default.Send(new UpdateStorageItemMessage(Item.StorageItem, item =>
                            {
                                item.CheckOutBy = null;
                                item.CheckedOutLock = false;
                                item.UpdateOverlayIcon(false);
                            }));
                        }
                        catch (Exception ex)
                        {
                            Logger.Warn(ex);
                        }
                    }
                }
            }

            // A successful open must leave a file at Item.LocalPath; otherwise
            // FileActivityException is thrown.
            if (success)
            {
                openFileParameters.WasCheckedOut = isCheckedOutByOpen;

                if (string.IsNullOrEmpty(Item.LocalPath))
                {
                    throw new FileActivityException("Path cannot be empty!");
                }
                if (!File.Exists(Item.LocalPath))
                {
                    throw new FileActivityException("File not found - " + Item.LocalPath);
                }
            }
        }

        /// <summary>
        /// Always returns true, so it can serve as an AggregateException.Handle predicate that
        /// swallows SOAP errors.
        /// </summary>
        private bool logApiError(SoapHandlerException shex)
        {
            Logger.Warn(shex);
            return true;
        }

        /// <summary>
        /// Returns true and replaces res only for error code -829; in every other case the caller
        /// rethrows.
        /// </summary>
        private bool handleApiError(SoapHandlerException shex, ref GetFileInfoSoapResult res)
        {
            if (shex.ErrorCode == -829)
            {
                res = new GetFileInfoSoapResult
                {
                    ErrorCode = shex.ErrorCode,
                };
                return true;
            }
            return false;
        }


        /// <summary>
        /// Runs the base download on the worker task; subclasses can override it.
        /// </summary>
        protected virtual void DoDownload(FileDownloadInfo fileInfo, ESFiles esFile)
        {
            base.DownloadFile(fileInfo);

            // A cancel that arrives after the download reached 100% still counts as Completed.
            if (Item.Status == FileActivityStatus.Cancelled && Item.ProgressPercent == 100)
            {
                Item.Status = FileActivityStatus.Completed;
            }

            Logger.Debug("Item: Status - {0}, Progress - {1}",
                Item.Status, Item.ProgressPercent);
        }
    }
}
