/*
 * Carries out a server-reported rename on the local disk and updates the downloads database to
 * match. ProcessRenameFile moves the file and repoints its records, including in-progress entries
 * and sync options, from the old to the new relative and server paths. It then asks the server for
 * the new path. When that query raises a SoapHandlerException, an upload of the storage item is
 * queued. If the source file is missing, the record is marked with an error, a warning is sent and
 * a new item for the target path goes to the upload queue. DoRename uses the task's own item and
 * database and saves the changes; ProcessSyncFile works in the caller's context without saving.
 */
using System;
using System.IO;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.Sync;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using NotificationMessage = DorviVio.Windows.Common.Messages.NotificationMessage;

namespace DorviVio.Windows.Sync.Tasks.Remote
{
	public class RenameFileSyncTask : RemoteFileSyncTask
	{
        /// <summary>
        /// Used only to queue the item for a file whose source was not found.
        /// </summary>
        private readonly UploadQueueService _uploadQueueService;
        public RenameFileSyncTask(FileActivitySyncItem item, CommonService commonService, 
            Common.Interfaces.ApiClient.IDriveFilesApi driveFilesApi, IFileActivityHandler fileActivityHandler, 
            IDbContextHelper dbContextHelper, UploadQueueService uploadQueueService, IMessenger messenger)
            : base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper, messenger)
        {
            IsRename = true;
            _uploadQueueService = uploadQueueService;
        }

        /// <summary>
        /// Entry point that works from the task's own SyncItem and DownloadsDb and saves the
        /// changes at the end.
        /// </summary>
        public virtual FileProcessResult DoRename()
        {
            var SyncItem = base.SyncItem;
            ESFiles ESFile = SyncItem.ESFile;
            String LocalPath = Path.Combine(RootPath, ESFile.Name);
            String oldLocalPath = Path.Combine(RootPath, ESFile.OldName);
            
            return ProcessRenameFile(oldLocalPath, LocalPath, ESFile, DownloadsDb, true);
        }
        
        /// <summary>
        /// Runs the same rename on the caller's context but leaves saving to the caller.
        /// </summary>
        protected override FileProcessResult ProcessSyncFile(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            String LocalPath = Path.Combine(RootPath, ESFile.Name);
            String oldLocalPath = Path.Combine(RootPath, ESFile.OldName);
            return ProcessRenameFile(oldLocalPath, LocalPath, ESFile, dFiles);
        }

        protected FileProcessResult ProcessRenameFile(string oldLocalPath, string localPath, ESFiles ESFile, DownloadsDbContext dFiles, bool doCommit = false)
        {
            Logger.LogI("oldLocalPath - " + oldLocalPath + ", localPath - " + localPath);
            if (!File.Exists(oldLocalPath))
            {
                // The error is written only when a record with the new name already exists.
                if(ESFile != null && dFiles.ExistsFile(ESFile.Name))
                {
                    dFiles.UpdateFile(new Files(ESFile), file =>
                    {
                        file.Error = true;
                        file.ErrorMessage = new FileNotFoundException().Message;
                    });
                }
                Logger.LogW($"!!! Error rename '{oldLocalPath}' to '{localPath}' - source not found!");
                _messenger.Send(new NotificationMessage(NotificationLevel.Warning, "Error renaming local file '" + ESFile.OldName + "' to '" + ESFile.Name + "'. File not found!") { Source = Item });
                // Strips RootPath to get the relative path; for example, RootPath "C:\Sync\" and
                // "C:\Sync\Docs\b.txt" give "Docs\b.txt".
                var missingRelPath = localPath.Substring(RootPath.Length);
                InsertDownloadForNonExistingFile(SettingsBase<Common.Config.Configuration>.Instance.GetSiteByRelativePath(missingRelPath).GetServerPath(missingRelPath, false));
                // Nothing was renamed, yet success is returned, so the task is not retried.
                return FileProcessResult.SUCCESS;
            }

            // an existing target is removed unless it differs from the source only in case
            var oldRelPath = oldLocalPath.Substring(RootPath.Length);
            var newRelPath = localPath.Substring(RootPath.Length);
            // On a case-only rename such as "a.txt" to "A.txt", the target path resolves to the
            // source file, and deleting it would lose the file being moved.
            if (File.Exists(localPath) && !oldRelPath.Equals(newRelPath, StringComparison.InvariantCultureIgnoreCase))
            {
                Logger.LogW("Target file exist, removing!");
                WinApiProvider.DeleteFile(localPath);
                dFiles.RemoveFile(newRelPath, false);
                dFiles.RemoveFileInProgress(newRelPath, false);
                dFiles.RemoveSyncOptions(ESFile.FileURL);
            }

            try
            {
                // The old path is marked in progress only while the move runs; finally clears the
                // mark whether or not the move succeeds.
                FilesInProgressUtil.Instance.AddFileInProgress(oldRelPath);
                FSUtil.MoveFile(oldLocalPath, localPath);
                Logger.LogI("successfully renamed!");
            }
            catch (Exception ex) {
                if (ESFile != null)
                {
                    dFiles.UpdateFile(new Files(ESFile), file =>
                    {
                        file.Error = true;
                        file.ErrorMessage = ex.Message;
                    });
                }
                // After a failed move the error is recorded and rethrown, so none of the database
                // renames below happen.
                throw;
            }
            finally
            {
                FilesInProgressUtil.Instance.RemoveFileInProgress(oldRelPath);
            }
            // Both server paths are built with the site that owns the old path.
            var oldStorageSetting = SettingsBase<Common.Config.Configuration>.Instance.GetSiteByRelativePath(oldRelPath);
            string serverOldURL = oldStorageSetting.GetServerPath(oldRelPath, false);
            string serverPath = oldStorageSetting.GetServerPath(newRelPath, false);
            
            // Repoints the record under the old path to the new paths, marks it renamed and copies
            // the server times from ESFile.
            dFiles.RenameAllFiles(oldRelPath, newRelPath, serverOldURL, serverPath, false, f =>
            {
                f.Action = 10;
                f.FileAction = QueueFileAction.FILE_ACTION_RENAMED;
                if (ESFile != null)
                {
                    f.ServerLMT = ESFile.ServerLMT;
                    f.ServerCreationTime = ESFile.ServerCreationTime;
                }
            });
            
            // Applies the same change to the in-progress records so both tables agree.
            dFiles.RenameAllFilesInProgress(oldRelPath, newRelPath, serverOldURL, serverPath, false, f =>
            {
                f.Action = 10;
                f.FileAction = QueueFileAction.FILE_ACTION_RENAMED;
                if (ESFile != null)
                {
                    f.ServerLMT = ESFile.ServerLMT;
                    f.ServerCreationTime = ESFile.ServerCreationTime;
                }
            });

            dFiles.RenameAllSyncOptions(serverOldURL, serverPath);

            try
            {
                // Only the exception matters here; the file info that is returned is discarded.
                DriveFilesApi.GetFileInfo(((StorageItem)Item.StorageItem.Root).Title, serverPath).Wait();
            }
            catch (SoapHandlerException)
            {
                handleApiError(serverPath);
            }
            catch (AggregateException ae)
            {
                ae.Handle(_ex => {
                    if (_ex is SoapHandlerException)
                    {
                        return handleApiError(serverPath);
                    }
                    return false;
                });
            }

            // Only DoRename passes true.
            if (doCommit)
            {
                dFiles.SaveChanges();
            }

            return FileProcessResult.SUCCESS;
        }

        /// <summary>
        /// Queues an upload of this task's storage item and returns true so
        /// AggregateException.Handle counts the exception as handled.
        /// </summary>
        private bool handleApiError(string serverPath)
        {
            Logger.LogI("renamed file not exist on server, make upload it - " + serverPath);
            // upload it to server
            FileActivityHandler.AddToQueue(new FileActivitySyncItem(typeof(UploadStorageFileSyncTask), Item.StorageItem));

            return true;
        }

        /// <summary>
        /// Empty override, so no post-processing runs after a rename.
        /// </summary>
        protected override void PostProcessSyncFile(FileProcessResult result, ESFiles ESFile, DownloadsDbContext dFiles)
        {
            
        }

        /// <summary>
        /// Maps a server path back to a local name: with storage name "Team", Url "/sites/team/"
        /// and NewPath "/sites/team/Docs/b.txt", the name is "Team\Docs\b.txt" and FileName is
        /// "b.txt".
        /// </summary>
        private void InsertDownloadForNonExistingFile(String NewPath)
        {
            var rootStorageConfig = Item.StorageItem.Root.StorageInfo.ToStorageConfig();
            var fileName = rootStorageConfig.Name + "\\" + NewPath.Substring(rootStorageConfig.Url.Length).Replace("/", "\\");
            ESFiles file = new ESFiles() {
                FileAction = QueueFileAction.FILE_ACTION_NEW_FOLDER,
                
                Type = 2,
                Name = fileName,
                FileName = fileName.Substring(fileName.LastIndexOf("\\") + 1),
                FileURL = NewPath,
                EventSource = 200
            };

            _uploadQueueService.EnqueueUploadItems(new System.Collections.Generic.List<ESFiles>() {file}, null, SyncType.Default);
        }
    }
 
}
