/*
 * Handles a remote delete of a file or folder. If no local file is present, only the database rows
 * are removed. Otherwise CheckESFileForReupload decides whether the local copy should go back to
 * the server instead, or is already queued for upload. If neither applies, the task asks the
 * server for the file: a successful answer keeps the local file and refreshes or creates its
 * record. A SOAP error deletes the local file and its temp file through handleApiError.
 */
#region

using System;
using System.IO;
using System.Linq;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.ViewModel.Sync;
using GalsaRio.Common;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using DorviVio.Windows.Sync.Timers;
using GalaSoft.MvvmLight.Messaging;

#endregion

namespace DorviVio.Windows.Sync.Tasks.Remote
{
    public class DeleteFileSyncTask : RemoteFileSyncTask
    {
        private string _rootPath;

        public DeleteFileSyncTask(FileActivitySyncItem item, CommonService commonService,
            IDriveFilesApi driveFilesApi, IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper,
            IMessenger messenger) : base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper,
            messenger)
        {
            // This marks the task as a delete for the base class.
            IsDelete = true;
            _rootPath = commonService.RootPath;
        }

        protected override FileProcessResult ProcessSyncFile(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            var drive = Item.StorageItem.Root.Title;
            var FilePath = Path.Combine(RootPath, ESFile.Name);
            // File.Exists is false for a directory, so a folder entry skips the reupload checks
            // and goes straight to RemoveFileFromDb.
            if (File.Exists(FilePath))
            {
                // A locally newer file is reuploaded instead of deleted, and a file already queued
                // for upload is left to that queue. Both cases count as SUCCESS.
                // FolderContainFilesInUploadQueue has no branch of its own here and continues like
                // DonotReupload.
                var reuploadCheckResult = CheckESFileForReupload(ESFile, FilePath);
                if (reuploadCheckResult == CheckESFileForReuploadResult.LocalFileNewer)
                {
                    ReuploadDeleteItem(ESFile, dFiles);
                    return FileProcessResult.SUCCESS;
                }

                if (reuploadCheckResult == CheckESFileForReuploadResult.FileInUploadQueue)
                {
                    return FileProcessResult.SUCCESS;
                }

                // Only handleApiError sets SUCCESS. Every path that completes the server lookup
                // without error returns FAIL.
                var result = FileProcessResult.FAIL;

                try
                {
                    // .Result blocks on the API call. A fault inside the task surfaces as an
                    // AggregateException, which is caught below alongside a directly thrown
                    // SoapHandlerException.
                    var fileInfo = DriveFilesApi.GetFileInfo(drive, ESFile.FileURL).Result.Result;

                    ESFiles updateFile = null;

                    updateFile = dFiles.FindOneFileByName(ESFile.Name);

                    if (updateFile != null)
                    {
                        // The update is keyed by this ESFile and copies server size, times and
                        // check-out fields from the record already in the database.
                        dFiles.UpdateFile(new Files(ESFile), file =>
                        {
                            file.ServerSize = updateFile.ServerSize;
                            file.ServerLMT = updateFile.ServerLMT;
                            file.ServerCreationTime = updateFile.ServerCreationTime;
                            file.CheckedOutBy = updateFile.CheckedOutBy;
                            file.CheckedOutLock = updateFile.CheckedOutLock;
                        });
                    }
                    else
                    {
                        // With no stored record, a new one is built from the server file info and
                        // the current local file length and write time. It is marked as a server
                        // event with a DOWNLOAD action.
                        var file = new ESFiles
                        {
                            Name = ESFile.Name,
                            FileName = fileInfo.FileName,
                            FileURL = fileInfo.ServerPath,
                            ServerSize = fileInfo.ServerSize,
                            ServerLMT = fileInfo.ServerTime,
                            ServerCreationTime = fileInfo.ServerCreationTime,
                            Action = (int)QueueFileAction.NoAction,
                            FileAction = QueueFileAction.DOWNLOAD,
                            EventSource = ESFiles.SERVER_EVENT,
                            LocalSize = FSUtil.GetFileLength(FilePath, ESFile.LocalSize),
                            LocalLMT = File.GetLastWriteTimeUtc(FilePath)
                        };
                        dFiles.AddFile(file);
                    }

                    result = FileProcessResult.FAIL;
                }
                catch (Common.Exceptions.SoapHandlerException ex)
                {
                    // A SoapHandlerException from the server lookup is the only case that deletes
                    // the local file.
                    handleApiError(ESFile, dFiles, FilePath, ref result);
                }
                catch (AggregateException ex)
                {
                    // Handle returns true for each SoapHandlerException through handleApiError.
                    // Any other inner exception returns false, so Handle rethrows those in a new
                    // AggregateException.
                    ex.Handle(_ex =>
                    {
                        if (_ex is Common.Exceptions.SoapHandlerException)
                        {
                            return handleApiError(ESFile, dFiles, FilePath, ref result);
                        }

                        return false;
                    });
                }

                return result;
            }
            else
            {
                // The local file is gone already, so only the file, in-progress and sync-options
                // rows are removed.
                RemoveFileFromDb(ESFile, dFiles);
                return FileProcessResult.SUCCESS;
            }
        }

        /// <summary>
        /// This deletes the local file. On success it drops its database rows. On failure it flags
        /// the record with an error message and leaves the file. It always returns true so that
        /// AggregateException.Handle counts the exception as handled, and it reports the outcome
        /// through result.
        /// </summary>
        private bool handleApiError(ESFiles ESFile, DownloadsDbContext dFiles, string FilePath, ref FileProcessResult result)
        {
            var isSuccess = WinApiProvider.DeleteFile(FilePath);
            if (isSuccess)
            {
                RemoveFileFromDb(ESFile, dFiles);
            }
            else
            {
                dFiles.UpdateFile(new Files(ESFile), file =>
                {
                    file.Error = true;
                    file.ErrorMessage = "Error deleting file.";
                });
            }

            // The temp file is removed whether or not the main delete worked.
            var tmpFilePath = FSUtil.GetESTempFilename(FilePath);
            if (File.Exists(tmpFilePath))
            {
                WinApiProvider.DeleteFile(tmpFilePath);
            }

            result = isSuccess ? FileProcessResult.SUCCESS : FileProcessResult.FAIL;

            return true;
        }

        /// <summary>
        /// The file row and in-progress row are keyed by name, but sync options are keyed by the
        /// file URL.
        /// </summary>
        protected void RemoveFileFromDb(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            dFiles.RemoveFile(ESFile.Name);
            dFiles.RemoveFileInProgress(ESFile.Name);
            dFiles.RemoveSyncOptions(ESFile.FileURL);
        }

        protected override void PostProcessSyncFile(FileProcessResult result, ESFiles ESFile, DownloadsDbContext dFiles)
        {
        }

        /// <summary>
        /// The local copy counts as newer only for files. A folder cannot return LocalFileNewer and
        /// is judged only by the upload queue. The exact-URL queue check runs before the prefix
        /// check, so a matching item itself yields FileInUploadQueue rather than
        /// FolderContainFilesInUploadQueue.
        /// </summary>
        protected CheckESFileForReuploadResult CheckESFileForReupload(ESFiles ESFile, string FilePath)
        {
            DateTime createTime;
            DateTime modifyTime;
            string itemType;
            bool serverFileOutdated = false;
            if (ESFile.IsFolder)
            {
                var dInfo = new DirectoryInfo(FilePath);
                createTime = dInfo.CreationTimeUtc;
                modifyTime = dInfo.LastWriteTimeUtc;
                itemType = "directory";
            }
            else
            {
                var fInfo = new FileInfo(FilePath);
                createTime = fInfo.CreationTimeUtc;
                modifyTime = fInfo.LastWriteTimeUtc;
                itemType = "file";
                // ServerLMT is in Unix seconds, and zero or below means unknown, which disables
                // the check. Example: ServerLMT 1000 and a local write time of 1005 seconds make
                // the server copy outdated, while 1000 does not.
                serverFileOutdated = ESFile.ServerLMT > 0 && DateTimeUtil.DateTimeToUnixTimestamp(modifyTime) > ESFile.ServerLMT;
            }

            if (serverFileOutdated)
            {
                Logger.LogI($"+++++ {ESFile.Name} - {itemType} to be deleted from server but local {itemType} - is newer than server copy.");

                // These converted times are used only in the log lines below.
                var serverCreateTime = ESFile.ServerCreationTime > 0
                    ? new DateTime(1970, 1, 1).AddSeconds(ESFile.ServerCreationTime)
                    : DateTime.MinValue;

                var serverModifyTime = ESFile.ServerLMT > 0
                    ? new DateTime(1970, 1, 1).AddSeconds(ESFile.ServerLMT)
                    : DateTime.MinValue;

                Logger.LogI($"+++++ {ESFile.Name}, CreateTime: Server - {serverCreateTime.ToString()}, Local - {createTime.ToString()}");
                Logger.LogI($"+++++ {ESFile.Name}, ModifyTime: Server - {serverModifyTime.ToString()}, Local - {modifyTime.ToString()}");

                return CheckESFileForReuploadResult.LocalFileNewer;
            }

            // An item matches only if its URL equals this one, its task type is a
            // LocalFileSyncTask or derived from it, and it is unfinished. An item that is not a
            // FileActivitySyncItem gives a null type and never matches.
            if(FileActivityHandler.QueueItems.Any(item => 
                item.StorageItem?.FileUrl?.Equals(ESFile.FileURL) == true
             && typeof(DorviVio.Windows.Sync.Tasks.Local.LocalFileSyncTask).IsAssignableFrom((item as FileActivitySyncItem)?.TaskType)
             && item.IsFinished == false
            ))
            {
                Logger.LogI($"+++++ {ESFile.Name} - {itemType} to be deleted from server but has been created/changed locally.");
                return CheckESFileForReuploadResult.FileInUploadQueue;
            }

            // StartsWith also matches paths under this URL, which covers files being uploaded
            // inside a folder that is due for deletion.
            if(FileActivityHandler.QueueItems.Any(item => 
                item.StorageItem?.FileUrl?.StartsWith(ESFile.FileURL) == true
             && typeof(DorviVio.Windows.Sync.Tasks.Local.LocalFileSyncTask).IsAssignableFrom((item as FileActivitySyncItem)?.TaskType)
             && item.IsFinished == false
            ))
            {
                Logger.LogI($"+++++ {ESFile.Name} - {itemType} to be deleted from server but has some file(s) changed/created inside that folder locally.");
                return CheckESFileForReuploadResult.FolderContainFilesInUploadQueue;
            }

            return CheckESFileForReuploadResult.DonotReupload;
        }
    }
}
