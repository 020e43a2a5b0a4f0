/*
 * Renames or moves a file on the server to match a local rename and then carries the change into
 * the local records. ProcessSyncFile skips moves onto the same path, calls the rename API and
 * waits on any background operation. It then copies the server times onto the local file and
 * stores the resulting write time in ESFile.LocalLMT. In some failure cases it queues an upload of
 * the file at its new path and returns normally: the target already exists, the source is missing,
 * or, after enough attempts, a checked-out file blocks the move. Other failures are rethrown after
 * any notification, and on success PostProcessSyncFile renames the stored records through
 * RenameAllFileInfo.
 */
using System;
using System.IO;
using System.Linq;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;
using NotificationMessage = DorviVio.Windows.Common.Messages.NotificationMessage;

namespace DorviVio.Windows.Sync.Tasks.Local
{
    public class RenameFileSyncTask : LocalFileSyncTask
    {
        // *****************************************************************************

        private readonly UploadQueueService _uploadQueueService;

        // *****************************************************************************

        public RenameFileSyncTask(FileActivitySyncItem item, CommonService commonService, IDriveFilesApi driveFilesApi,
            IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper, SyncCommonService syncCommonService, UploadQueueService uploadQueueService, IMessenger messenger) :
            base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper, syncCommonService, messenger)
        {
            IsRename = true;
            _uploadQueueService = uploadQueueService;
        }

        // *****************************************************************************

        protected override EventIdSoapResult ProcessSyncFile(ESFiles ESFile)
        {
            EventIdSoapResult soapResult = null;

            var fileLocalPath = Path.Combine(RootPath, ESFile.Name);
            var oldFileLocalPath = Path.Combine(RootPath, ESFile.OldName);
            // An ordinal string compare, so a rename that changes only letter case still goes to
            // the server.
            if (fileLocalPath == oldFileLocalPath)
            {
                Logger.Info("Application tried to move file to itself. Handled on app side. FilePath: {0}", ESFile.Name);
                return soapResult;
            }

            StorageSettings site = Item.StorageItem.Root.StorageInfo.ToStorageConfig();
            var fileUrl = ESFile.FileURL;
            // ESFile.FileURL already holds the destination, so the source URL is rebuilt from
            // OldName.
            var srcFileUrl = site.GetServerPath(ESFile.OldName);

            try
            {
                // Blocking through the awaiter surfaces server faults unwrapped, so the
                // SoapHandlerException checks below can match them.
                soapResult = DriveFilesApi.Rename(site.Name, srcFileUrl, fileUrl).GetAwaiter().GetResult();
                // A non-empty id means the server queued the move as a background operation;
                // ProcessOperation handles it before the local times are set.
                if (soapResult.BackgroundOperationId != Guid.Empty)
                {
                    ProcessOperation(soapResult.BackgroundOperationId);
                }

                // Runs only after the server rename succeeded, giving the renamed local file the
                // server's modification and creation times.
                FSUtil.SetTime(fileLocalPath, ESFile.ServerLMT, ESFile.ServerCreationTime);

                // LocalLMT is read back from disk rather than copied from ServerLMT, so it holds
                // the value the file system stored; RenameAllFileInfo later writes it into the
                // file's record.
                var fi = new FileInfo(fileLocalPath);
                ESFile.LocalLMT = fi.LastWriteTimeUtc;
            }
            catch (Exception ex)
            {
                bool goodResult = false;
                Exception finEx = ex;
                FileActivityException finEx2 = finEx as FileActivityException;
                if (finEx2 != null)
                {
                    var finEx3 = finEx2.InnerException as FileOperationException;
                    if (finEx3 != null)
                    {
                        // A FileOperationException without a ResultCode becomes -10004, which no
                        // branch below matches, so it is rethrown.
                        finEx = new SoapHandlerException(finEx3.Status.Result, finEx3.Status.ResultCode ?? -10004, finEx3.Status.Result, "");
                    }
                }
                var ex2 = finEx as SoapHandlerException;
                if (ex2 != null)
                {
                    // Unlike the other notifications here, this one is sent without Source = Item.
                    if (ex2.ErrorCode == -618 || ex2.ErrorCode == -657)
                    {
                        _messenger.Send(new NotificationMessage(NotificationLevel.Error, "Error renaming file '" + ESFile.OldName + "' to '" + ESFile.Name + "'. " + ex2.Message));
                    }
                    else if (ex2.ErrorCode == -615 || ex2.ErrorCode == -616 ||
                        ex2.ErrorCode == -617 ||
                        ex2.ErrorCode == -631)
                    {
                        _messenger.Send(new NotificationMessage(NotificationLevel.Error, "Error renaming file '" + ESFile.OldName + "' to '" + ESFile.Name + "'. " + ex2.Message)
                        {
                            Source = Item
                        });
                    }
                    else if (ex2.ErrorCode == -626)
                    {
                        Logger.Warn("Triyng to move into existing file on storage. Path: {0}", ESFile.Name);

                        _messenger.Send(new NotificationMessage(NotificationLevel.Error, "Error renaming file '" + ESFile.OldName + "' to '" + ESFile.Name + "'. " + ex2.Message)
                        {
                            Source = Item
                        });

                        // The failed rename counts as done and the file is queued as a new upload
                        // at its new URL; soapResult stays null.
                        InsertUploadForNonExistingFile(srcFileUrl, fileUrl, site);

                        goodResult = true;
                    }
                    else if (ex2.ErrorCode == -620 || ex2.ErrorCode == -621 ||
                        ex2.ErrorDetails?.StartsWith("The remote server returned an error: (404) Not Found", StringComparison.CurrentCultureIgnoreCase) == true || ex2.ErrorDetails?.Contains("REQUEST URI TOO LONG") == true)
                    {
                        Logger.Warn("Triyng to move non-existing file on storage. Path: {0}", ESFile.Name);

                        _messenger.Send(new NotificationMessage(NotificationLevel.Error, "Error renaming file '" + ESFile.OldName + "' to '" + ESFile.Name + "'. " + ex2.Message)
                        {
                            Source = Item
                        });

                        InsertUploadForNonExistingFile(srcFileUrl, fileUrl, site);

                        goodResult = true;
                    }
                    else if (ex2.ErrorCode == -830)
                    {
                        // The fallback starts only once FailedAttempts is above 1. At 0 or 1 the
                        // message reads 'Attempt - 1' or 'Attempt - 2' and the exception is
                        // rethrown; at 2 the file is queued as an upload.
                        if (Item.FailedAttempts > 1)
                        {
                            Logger.Warn("Triyng to move file with checked out file(s) inside. Path: {0}", ESFile.Name);

                            _messenger.Send(new NotificationMessage(NotificationLevel.Warning, "Error renaming file '" + ESFile.OldName + "' to '" + ESFile.Name + "'. " + ex2.Message + ".")
                            {
                                Source = Item
                            });

                            InsertUploadForNonExistingFile(srcFileUrl, fileUrl, site);

                            goodResult = true;
                        }
                        else
                        {
                            Logger.Warn("Triyng to move file with checked out file(s) inside. Path: {0}", ESFile.Name);

                            _messenger.Send(new NotificationMessage(NotificationLevel.Warning,
                                $"Error renaming file '{ESFile.OldName}' to '{ESFile.Name}'. {ex2.Message}. Attempt - {Item.FailedAttempts + 1}")
                            {
                                Source = Item
                            });
                        }
                    }
                }

                if (!goodResult)
                {
                    throw;
                }
            }

            // Null when the method returned early or when a handled error replaced the rename.
            return soapResult;
        }

        // *****************************************************************************

        protected override void PostProcessSyncFile(bool isSuccess, ESFiles ESFile, DownloadsDbContext dFiles)
        {
            base.PostProcessSyncFile(isSuccess, ESFile, dFiles);

            if (isSuccess)
            {
                StorageSettings site = Item.StorageItem.Root.StorageInfo.ToStorageConfig();
                var fileUrl = ESFile.FileURL;
                var srcFileUrl = site.GetServerPath(ESFile.OldName);

                // doCommit is left false, so no SaveChanges call is made here.
                RenameAllFileInfo(ESFile, dFiles, srcFileUrl, fileUrl);
            }
        }

        // *****************************************************************************

        public static void RenameAllFileInfo(ESFiles ESFile, DownloadsDbContext dFiles, string oldFileUrl, string fileUrl, bool doCommit = false)
        {
            // Passes false for the isFolder parameter that the folder task sets to true;
            // in-progress records are renamed the same way.
            dFiles.RenameAllFiles(ESFile.OldName, ESFile.Name, oldFileUrl, fileUrl, false);
            dFiles.RenameAllFilesInProgress(ESFile.OldName, ESFile.Name, oldFileUrl, fileUrl, false);

            // Sync options and folder settings are keyed by server URL rather than local name, so
            // they are renamed by URL.
            dFiles.RenameAllSyncOptions(oldFileUrl, fileUrl);
            dFiles.RenameAllFoldersSettings(oldFileUrl, fileUrl);

            // Looked up by the new name, so this must run after RenameAllFiles; when no record is
            // found, LocalLMT is not updated.
            var ffl = dFiles.FindOneFileByName(ESFile.Name);
            if (ffl != null)
            {
                dFiles.UpdateFile((Files)ffl, file =>
                {
                    file.LocalLMT = ESFile.LocalLMT;
                });
            }

            // Only callers passing doCommit true get the changes saved here.
            if (doCommit)
            {
                dFiles.SaveChanges();
            }
        }

        // *****************************************************************************

        private void InsertUploadForNonExistingFile(string OldPath, string NewPath, StorageSettings site)
        {
            // NewPath must begin with site.Url, and a shorter NewPath makes Substring throw. If
            // NewPath is site.Url followed by a/b.txt, Name becomes site.Name\a\b.txt and FileName
            // b.txt.
            var newFileLocalPath = site.Name + "\\" + NewPath.Substring(site.Url.Length).Replace("/", "\\");
            var ESFile = new ESFiles()
            {
                FileAction = QueueFileAction.Add,
                Type = (int)EsFileType.File,
                Name = newFileLocalPath,
                FileName = newFileLocalPath.Substring(newFileLocalPath.LastIndexOf("\\") + 1),
                FileURL = NewPath,
                EventSource = (int)EventSource.SyncEngine
            };

            // Queued as a single Add item marked as coming from the sync engine, using the default
            // sync type.
            _uploadQueueService.EnqueueUploadItems(new System.Collections.Generic.List<ESFiles>() { ESFile }, null, SyncType.Default);
        }
    }
}
