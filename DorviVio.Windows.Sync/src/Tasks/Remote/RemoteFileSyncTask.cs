/*
 * Runs one queued server-side change for a sync item. Process sends start and end syncing messages
 * around SyncQueueItemHandler. That handler first settles any recorded conflict for the file,
 * marks the name as in progress while a subclass's ProcessSyncFile does the work, and then
 * persists the outcome through PostProcessSyncFile. A success on an entry with a positive EventId
 * is also recorded as a ServerChangeEvent. The base ProcessSyncFile throws, so every usable
 * subclass overrides it. The two helpers at the end requeue a file as a delete or a download.
 */
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Exceptions.FileActivity;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.Sync;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using System;
using DorviVio.Windows.Common.Utils;

using System.IO;

namespace DorviVio.Windows.Sync.Tasks.Remote
{
    public class RemoteFileSyncTask: FileActivitySyncTask
    {

        /// <summary>
        /// Process sends through ?., so a null messenger is tolerated there.
        /// </summary>
        protected IMessenger _messenger;

        /// <summary>
        /// Copied onto both the start and end FileSyncingMessage; they stay false unless a subclass
        /// sets them.
        /// </summary>
        protected bool IsRename { get; set; }
        protected bool IsDelete { get; set; }


        public RemoteFileSyncTask(FileActivitySyncItem item, 
            CommonService commonService, 
            IDriveFilesApi driveFilesApi, 
            IFileActivityHandler fileActivityHandler,
            IDbContextHelper dbContextHelper,
            IMessenger messenger) : base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper)
        {
            _messenger = messenger;
        }

        protected override void Process()
        {
            // Without a FileActivitySyncItem there is no StorageItem or ESFile to work on, so
            // nothing runs and no messages are sent.
            if(null == SyncItem)
            {
                return;
            }

            StorageItem entry = SyncItem.StorageItem;

            var name = ((StorageItem)entry.Root).Title;

            _messenger?.Send(new FileSyncingMessage(entry, SyncingStatus.Start)
            {
                IsDelete = IsDelete,
                IsRename = IsRename
            });

            // The end and overlay messages are in finally so the UI is told syncing ended even
            // when the handler throws; the exception still propagates.
            try
            {
                SyncQueueItemHandler();
            }
            finally
            {
                _messenger?.Send(new FileSyncingMessage(entry, SyncingStatus.End)
                {
                    IsDelete = IsDelete,
                    IsRename = IsRename
                });
                //清除overlays cache，否则复制、移动文件之后，icon获取的overlay不正确
                _messenger?.Send(new ClearOverlayCacheMessage());
                _messenger?.Send(new UpdateOverlayMessage(entry));
            }
        }

        private FileProcessResult SyncQueueItemHandler()
        {

            StorageItem entry = SyncItem.StorageItem;
            var path = entry.RelativePath;
            // Returns from the conflict branch leave result at FAIL, so the finally block records
            // no server event for them even though SUCCESS is returned.
            var result = FileProcessResult.FAIL;

            var dFiles = DownloadsDb;
            var ESFile = SyncItem.ESFile;

            try
                {

                Logger.LogI(string.Format("Name - '{0}', Action - '{1}', Event - '{2}'", ESFile.Name, Item.ActionDescription, ESFile.EventSource == 200 ? "Server" : ESFile.EventSource == 100 ? "FSW" : "Unknown"));

                var conflictFile = (FilesConflict)dFiles.FindOneConflictFileByName(ESFile.Name);
                // For a server rename the conflict may be stored under the old name, so that name
                // is tried when the new one has none.
                if (conflictFile == null)
                {
                    if (ESFile.Action == ESFiles.FILE_SERVER_RENAME)
                    {
                        conflictFile = (FilesConflict)dFiles.FindOneConflictFileByName(ESFile.OldName);
                    }
                }

                // Folders and entries without a Conflict or MultipleConflict record go straight to
                // processing. For a conflicting file, a delete is cleared to NoAction and
                // processing continues, a rename whose old name still has a conflict becomes a
                // download, and any other action is skipped.
                if (!ESFile.IsFolder && conflictFile != null && (conflictFile.ConflictType == ConflictType.Conflict  || conflictFile.ConflictType == ConflictType.MultipleConflict))
                {
                    Logger.LogI(" ----- Conflicting file Server Delete - {0}", ESFile.Name);
                    if(ESFile.Action == ESFiles.FILE_DELETE)
                    {
                        // The in-memory entry changes as well as the stored row, because
                        // ProcessSyncFile below receives this same object.
                        ESFile.Action = (int)QueueFileAction.NoAction;

                        dFiles.UpdateFile(new Files(ESFile), (file) =>
                        {
                            ((ESFiles)file).Action = (int)QueueFileAction.NoAction;
                        });

                        dFiles.RemoveConflictFile(ESFile.Name);

                    }
                    else if (ESFile.Action == ESFiles.FILE_SERVER_RENAME && dFiles.ExistsConflictFile(ESFile.OldName))
                    {
                        ESFile.Action = ESFiles.FILE_DOWNLOAD;
                        dFiles.UpdateFile(new Files(ESFile), (file) =>
                        {
                            ((ESFiles)file).Action = ESFiles.FILE_DOWNLOAD;
                        });

                        dFiles.RemoveConflictFile(ESFile.Name);
                    } else
                    {
                        // Nothing is processed or persisted for this entry.
                        return FileProcessResult.SUCCESS;
                    }


                }


                try
                {
                    // The name stays registered as in progress only while ProcessSyncFile runs;
                    // the finally removes it whether that call returns or throws.
                    Common.Utils.FilesInProgressUtil.Instance.AddFileInProgress(ESFile.Name);

                    result = ProcessSyncFile(ESFile, dFiles);
                }
                catch (FileAlreadyOpenedException e)
                {
                    // An already opened file becomes a warning, and result stays FAIL.
                    // PostProcessSyncFile still runs, and the entry's error is left unset; with an
                    // empty ErrorMessage the row is stored with Error false and no attempt
                    // counted.
                    Item.WarningMessage = e.Message;
                }
                catch (Exception e)
                {
                    // Other failures are stamped on the entry and rethrown. This skips
                    // PostProcessSyncFile and the overlay update, and the outer finally sees FAIL
                    // and adds no event.
                    ESFile.Error = true;
                    ESFile.ErrorMessage = e.Message;
                    throw;
                }
                finally
                {
                    Common.Utils.FilesInProgressUtil.Instance.RemoveFileInProgress(ESFile.Name);
                }

                PostProcessSyncFile(result, ESFile, dFiles);
                _messenger.Send(new UpdateOverlayMessage(entry));
                return result;
            }
            finally
            {

                // Only successful entries with a positive EventId produce a server event.
                if (result == FileProcessResult.SUCCESS && ESFile.EventId > 0)
                {
                    var serverEvent = new ServerChangeEvent(ESFile);
                    Logger.Info($"AddServerEvent: Id - {serverEvent.EventId}, Time - {serverEvent.EventTime}, Name - {serverEvent.Name}, OldName - {serverEvent.OldName}, Url - {serverEvent.ServerUrl}, SrvLMT - {serverEvent.ServerModifyTime}, SrvCrT - {serverEvent.ServerCreateTime}, SrvSz - {serverEvent.ServerSize}, LocLMT - {serverEvent.LocalModifyTime}, LocSz - {serverEvent.LocalSize}");
                    dFiles.AddServerEvent(serverEvent);
                }
            }

        }

        /// <summary>
        /// Reaching this base version throws, and the handler's catch records that as an error on
        /// the entry.
        /// </summary>
        protected virtual FileProcessResult ProcessSyncFile(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            throw new NotSupportedException();
        }

        protected virtual void PostProcessSyncFile( FileProcessResult result, ESFiles ESFile, DownloadsDbContext dFiles)
        {
            // Persist the path and serverResourceUrl to the SyncFBIdb
            var dbFile = dFiles.FindOneFileByName(ESFile.Name);
            // An existing row is saved with SaveChanges, a new one is added. Only a new row takes
            // FileName, FileURL, Type and a Server event source from the entry; an existing row
            // keeps its own.
            bool isUpdate = dbFile != null;
            if (dbFile == null)
            {
                dbFile = new ESFiles();
                dbFile.FileName = ESFile.FileName;
                dbFile.FileURL = ESFile.FileURL;
                dbFile.Type = ESFile.Type;
                dbFile.EventSource = (int)EventSource.Server;
            }
            dbFile.Name = ESFile.Name;


            dbFile.ServerSize = ESFile.ServerSize;
            dbFile.ServerLMT = ESFile.ServerLMT;
            dbFile.ServerCreationTime = ESFile.ServerCreationTime;
            dbFile.MD5Hash = ESFile.MD5Hash ?? "";

            switch (result)
            {

                case FileProcessResult.SUCCESS:
                    dbFile.Error = false;
                    dbFile.ErrorAttempts = 0;
                    dbFile.ErrorMessage = null;
                    break;
                // Error is set only when the entry carries a message, and only then does
                // ErrorAttempts grow. For example, two failed runs with messages leave it at 2,
                // and the next success resets it to 0.
                default:
                    dbFile.Error = string.IsNullOrEmpty(ESFile.ErrorMessage) ? false : true;
                    if (dbFile.Error)
                    {
                        dbFile.ErrorAttempts += 1;
                    }
                    dbFile.ErrorMessage = ESFile.ErrorMessage;
                    break;
            }

            // Reset IsJustAddedToSync for latest version
            var syncOptions = dFiles.FindOneSyncOptionsByUrl(ESFile.FileURL);
            // syncOptions gets no save call of its own here.
            if(syncOptions != null)
            {
                syncOptions.IsJustAddedToSync = false;
            }

            var fullPath = Path.Combine(RootPath, ESFile.Name);
            // Local size and write time are read from disk rather than taken from the entry. For a
            // missing file, GetLastWriteTimeUtc returns a fixed placeholder time instead of
            // throwing.
            dbFile.LocalSize = FSUtil.GetFileLength(fullPath, ESFile.LocalSize);
            dbFile.LocalLMT = File.GetLastWriteTimeUtc(fullPath);
            dbFile.CheckedOutBy = ESFile.CheckedOutBy;
            dbFile.CheckedOutLock = ESFile.CheckedOutLock;

            if (isUpdate)
            {
                dFiles.SaveChanges();
            }
            else
            {
                dFiles.AddFile(dbFile);
            }
        }


        /// <summary>
        /// Requeues the file as a delete on the server. The row is looked up by URL and used
        /// directly, so it must exist.
        /// </summary>
        protected void ReuploadDeleteItem(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            var file = dFiles.FindOneFileByUrl(ESFile.FileURL);                

            file.Action = ESFiles.FILE_DELETE;
            file.FileAction = QueueFileAction.DELETE_ON_SERVER;
            file.EventSource = (int) EventSource.Server;

            var fileForHash = dFiles.FindOneFileByName(file.Name);
            // SaveChanges runs only in this branch, so this method saves the action changes above
            // only when a row with that name exists.
            if(fileForHash != null)
            {
                // Set to empty to force hash calculation
                fileForHash.LocalLMT = DateTime.MinValue;
                dFiles.SaveChanges();
            }
        }

        /// <summary>
        /// Same as ReuploadDeleteItem, except that the file is requeued as a download from the
        /// server.
        /// </summary>
        protected void RedownloadMissingItem(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            var file = dFiles.FindOneFileByUrl(ESFile.FileURL);

            file.Action = ESFiles.FILE_DOWNLOAD;
            file.FileAction = QueueFileAction.DOWNLOAD_FROM_SERVER;
            file.EventSource = (int)EventSource.Server;

            var fileForHash = dFiles.FindOneFileByName(file.Name);
            // As in ReuploadDeleteItem, the action changes are saved here only when a row with the
            // file's name exists.
            if (fileForHash != null)
            {
                // Set to empty to force hash calculation
                fileForHash.LocalLMT = DateTime.MinValue;
                dFiles.SaveChanges();
            }
        }
    }
}
