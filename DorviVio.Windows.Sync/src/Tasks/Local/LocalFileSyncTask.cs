/*
 * Runs one queued local file change against the server and records the outcome in the downloads
 * database. Process sends start and end syncing messages around the work, optionally checks the
 * root drive for overflow, then calls UploadQueueItemHandler. That handler settles recorded
 * folder-mismatch conflicts, hands the server call to ProcessSyncFile, which subclasses override,
 * and then records a change event through PostProcessSyncFile and saves. Invalid-filename API
 * errors become conflict records, and already-open files become warnings; any other failure flags
 * the queue entry as errored. The protected flags IsCheckDriveOverflow, IsRename and IsDelete
 * shape what Process sends and checks.
 */
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Models;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Exceptions.FileActivity;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.Services;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Data.Entity;
using System.IO;

namespace DorviVio.Windows.Sync.Tasks.Local
{
    public partial class LocalFileSyncTask : FileActivitySyncTask
    {
        /// <summary>
        /// May be null, since every send below goes through the null-conditional operator and is
        /// simply skipped then.
        /// </summary>
        protected IMessenger _messenger;
        protected SyncCommonService _syncCommonService;

        protected bool IsCheckDriveOverflow { get; set; }
        protected bool IsRename { get; set; }
        protected bool IsDelete { get; set; }

        public LocalFileSyncTask(FileActivitySyncItem item,
            CommonService commonService,
            IDriveFilesApi driveFilesApi,
            IFileActivityHandler fileActivityHandler,
            IDbContextHelper dbContextHelper,
            SyncCommonService syncCommonService,
            IMessenger messenger)
            : base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper)
        {
            _messenger = messenger;
            _syncCommonService = syncCommonService;
        }

        /// <summary>
        /// The finally block sends the end message and the overlay refresh even when the overflow
        /// check or the handler throws; the exception still propagates afterwards.
        /// </summary>
        protected override void Process()
        {
            var root = SyncItem.StorageItem;
            var rootTitle = ((StorageItem)root.Root).Title;

            try
            {
                _messenger?.Send(new FileSyncingMessage(Item.StorageItem, SyncingStatus.Start) { IsDelete = IsDelete, IsRename = IsRename });
                if (IsCheckDriveOverflow)
                {
                    // Runs before the upload, so if it throws, UploadQueueItemHandler is never
                    // reached.
                    _syncCommonService.CheckDriveOverflow(rootTitle);
                }
                UploadQueueItemHandler();
            }
            finally
            {
                _messenger?.Send(new FileSyncingMessage(root, SyncingStatus.End) { IsDelete = IsDelete, IsRename = IsRename });
                _messenger?.Send(new ClearOverlayCacheMessage());
                _messenger?.Send(new UpdateOverlayMessage(root));
            }
        }

        protected virtual void UploadQueueItemHandler()
        {
            var ESFile = SyncItem.ESFile;
            var dFiles = DownloadsDb;
            var isSuccess = false;
            var isConflict = false;

            // Handles only the two invalid-filename codes; any other code returns false, so
            // isSuccess stays false and the entry is flagged as errored in the finally block.
            Func<SoapHandlerException, bool> handleApiError = (shex) =>
            {
                var handled = false;
                if (shex.ErrorCode == (int)ImplErrorCode.EC_INVALID_FILENAME || shex.ErrorCode == (int)ImplErrorCode.EC_INVALID_FILE_NAME)
                {
                    // For a rename the conflict is keyed by OldName, and a new record gets its
                    // Name, FileName and FileURL rebuilt from that old path.
                    var confileName = ESFile.Action == ESFiles.FILE_RENAME ? ESFile.OldName : ESFile.Name;
                    var conFile = (FilesConflict)dFiles.FindOneConflictFileByName(confileName);

                    if (conFile == null)
                    {
                        conFile = new FilesConflict(ESFile);
                        if (ESFile.Action == ESFiles.FILE_RENAME)
                        {
                            conFile.Name = confileName;
                            conFile.FileName = Path.GetFileName(confileName);
                            conFile.FileURL = Item.StorageItem.Root.StorageInfo.ToStorageConfig().GetServerPath(confileName);
                        }
                    }

                    // A failed delete or rename becomes DELETED_AND_NEW, and a failed create or
                    // any other action becomes ERROR.
                    conFile.ConflictType = (ESFile.Action == ESFiles.FILE_DELETE || ESFile.Action == ESFiles.FILE_RENAME) ? ConflictType.DELETED_AND_NEW : ConflictType.ERROR;

                    // Server metadata is copied only when a server file with the conflict's name
                    // is known locally.
                    var serverFile = dFiles.FindOneFileByName(conFile.Name);
                    if (serverFile != null)
                    {
                        conFile.ServerCreationTime = serverFile.ServerCreationTime;
                        conFile.ServerLMT = serverFile.ServerLMT;
                        conFile.ServerSize = serverFile.ServerSize;
                        conFile.CheckedOutBy = serverFile.CheckedOutBy;
                        conFile.CheckedOutLock = serverFile.CheckedOutLock;
                    }

                    dFiles.AddConflictFile(conFile);
                    handled = true;
                }
                return handled;
            };

            // The message becomes a warning, and returning true counts the attempt as successful,
            // so no error attempt is recorded.
            Func<FileAlreadyOpenedException, bool> handleFAError = (ex) =>
            {
                Item.WarningMessage = ex.Message;
                return true;
            };

            try
            {
                if (string.IsNullOrEmpty(ESFile.FileURL)) ESFile.FileURL = Item.StorageItem.Root.StorageInfo.ToStorageConfig().GetServerPath(ESFile.Name);

                var conFile = dFiles.FindOneConflictFileByName(ESFile.Name) as FilesConflict;
                // isConflict is assigned inside the condition and stays true for other conflict
                // types, which later stops ErrorAttempts from being incremented.
                if ((isConflict = (conFile != null)) && conFile.ConflictType == ConflictType.FOLDER_MISMATCH)
                {
                    // With a folder mismatch, a rename is retried as a create and a delete is
                    // dropped to no action; either way the conflict record is removed.
                    if (ESFile.Action == ESFiles.FILE_RENAME)
                    {
                        ESFile.Action = ESFiles.FILE_CREATE;
                        dFiles.RemoveConflictFile(ESFile.Name);
                        isConflict = false;
                    }
                    else if (ESFile.Action == ESFiles.FILE_DELETE)
                    {
                        ESFile.Action = (int)QueueFileAction.NoAction;
                        dFiles.RemoveConflictFile(ESFile.Name);
                        isConflict = false;
                    }
                }

                // The server call is skipped when a recorded conflict already has the same action
                // as this entry, unless the item is a folder.
                if (Item.StorageItem is FolderItem || conFile == null || conFile.Action != ESFile.Action)
                {
                    var result = ProcessSyncFile(ESFile);
                    if (result != null && result.IsSuccess)
                    {
                        if (result.EventId.HasValue)
                        {
                            ESFile.EventId = result.EventId.Value;
                        }
                    }
                }

                // Set whenever no exception was thrown, even if the result is null or
                // unsuccessful.
                isSuccess = true;

                // When cancellation was requested, no change event is added and nothing is saved.
                if (!cancellationTokenSource.IsCancellationRequested)
                {
                    PostProcessSyncFile(isSuccess, ESFile, dFiles);
                    dFiles.SaveChanges();
                }
            }
            catch (FileAlreadyOpenedException ex)
            {
                isSuccess = handleFAError(ex);
            }
            catch (SoapHandlerException shex)
            {
                isSuccess = handleApiError(shex);
            }
            catch (AggregateException agEx)
            {
                // Handle rethrows any inner exceptions the predicate rejects, so the next line
                // runs only if every inner exception was handled; otherwise the entry is flagged
                // as errored and the exception propagates.
                agEx.Handle(_ex =>
                {
                    if (!(_ex is FileAlreadyOpenedException ex && handleFAError(ex)))
                    {
                        return _ex is SoapHandlerException shex && handleApiError(shex);
                    }
                    return true;
                });
                isSuccess = true;
            }
            finally
            {
                // Only the first failure sets the error state and timestamp; an entry already in
                // error keeps its earlier LastActionAttempt. A negative ErrorAttempts value or an
                // open conflict leaves the count unchanged.
                if (!isSuccess)
                {
                    if (!ESFile.Error)
                    {
                        ESFile.Error = true;
                        ESFile.LastActionAttempt = DateTime.UtcNow;
                        if (ESFile.ErrorAttempts >= 0 && !isConflict)
                        {
                            ESFile.ErrorAttempts++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base version throws, and UploadQueueItemHandler does not catch this, so a subclass
        /// that does not override it ends with the entry flagged as errored.
        /// </summary>
        protected virtual Common.SoapResults.EventIdSoapResult ProcessSyncFile(ESFiles ESFile)
        {
            throw new NotSupportedException();
        }

        protected virtual void PostProcessSyncFile(bool isSuccess, ESFiles ESFile, DownloadsDbContext dFiles)
        {
            // EventId is positive only after a server call returned one, as set in
            // UploadQueueItemHandler. The event is added here, but the caller saves the context.
            if (isSuccess && ESFile.EventId > 0)
            {
                var modEvent = new ServerChangeEvent(ESFile);
                modEvent.EventTime = DateTime.UtcNow;
                dFiles.AddEvent(modEvent, false);
            }
        }
    }
}
