/*
 * Renames or moves a folder on the server to match a local rename and then renames the folder's
 * stored records and everything beneath them. ProcessSyncFile skips moves onto the same path,
 * calls the rename API and waits on any background operation. In some failure cases it instead
 * rebuilds the folder at its new URL through the upload queue and returns normally: the target
 * already exists, the source is missing, or, after more than five failed attempts, a checked-out
 * file blocks the move. Other failures are rethrown. InsertUploadForNonExistingFolder and
 * InsertUploadOfContentForExistingFolder build that batch: a create for the new folder, the direct
 * children moved under it and, unless skipped, a removal of the old folder.
 */
using System;
using System.Collections.Generic;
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
    public class RenameFolderSyncTask : LocalFileSyncTask
    {
        // *****************************************************************************

        private readonly UploadQueueService _uploadQueueService;

        // *****************************************************************************

        public RenameFolderSyncTask(FileActivitySyncItem item, CommonService commonService, IDriveFilesApi driveFilesApi,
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

            var folderLocalPath = Path.Combine(RootPath, ESFile.Name);
            var oldFolderLocalPath = Path.Combine(RootPath, ESFile.OldName);
            // An ordinal string compare of the combined local paths, so a change of letter case
            // alone still goes to the server.
            if (folderLocalPath == oldFolderLocalPath)
            {
                Logger.Info("Application tried to move folder to itself. Handled on app side. FilePath: {0}", ESFile.Name);
                return soapResult;
            }

            StorageSettings site = Item.StorageItem.Root.StorageInfo.ToStorageConfig();
            var folderUrl = ESFile.FileURL;
            // ESFile.FileURL already holds the destination, so the source URL is derived from
            // OldName.
            var srcFolderUrl = site.GetServerPath(ESFile.OldName);

            try
            {
                // Blocking with GetAwaiter().GetResult() rethrows server faults unwrapped, so the
                // SoapHandlerException checks below can match them.
                soapResult = DriveFilesApi.Rename(site.Name, srcFolderUrl, folderUrl).GetAwaiter().GetResult();

                // Only a non-empty background operation id is handed to ProcessOperation; the null
                // check keeps a missing result from being dereferenced.
                if (soapResult != null && soapResult.BackgroundOperationId != Guid.Empty)
                {
                    ProcessOperation(soapResult.BackgroundOperationId);
                }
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
                        // A FileOperationException without a ResultCode becomes code -10004, which
                        // no branch below handles, so it is rethrown.
                        finEx = new SoapHandlerException(finEx3.Status.Result, finEx3.Status.ResultCode ?? -10004, finEx3.Status.Result, "");
                    }
                }
                var ex2 = finEx as SoapHandlerException;
                if (ex2 != null)
                {
                    if (ex2.ErrorCode == -618 ||  ex2.ErrorCode == -657)
                    {
                        // Sent without Source = Item, unlike the other notifications in this
                        // method.
                        _messenger.Send(new NotificationMessage(NotificationLevel.Error, "Error renaming folder '" + ESFile.OldName + "' to '" + ESFile.Name + "'. " + ex2.Message));
                    }
                    else if (ex2.ErrorCode == -615 || ex2.ErrorCode == -616 ||
                        ex2.ErrorCode == -617 ||
                        ex2.ErrorCode == -631)
                    {
                        _messenger.Send(new NotificationMessage(NotificationLevel.Error, "Error renaming folder '" + ESFile.OldName + "' to '" + ESFile.Name + "'. " + ex2.Message)
                        {
                            Source = Item
                        });
                    }
                    else if (ex2.ErrorCode == -626)
                    {
                        Logger.Warn("Triyng to move into existing folder on storage. Path: {0}", ESFile.Name);

                        _messenger.Send(new NotificationMessage(NotificationLevel.Warning, "Error renaming folder '" + ESFile.OldName + "' to '" + ESFile.Name + "'. " + ex2.Message + ". Merging local files to server.")
                        {
                            Source = Item
                        });

                        // need to upload content of local folder
                        InsertUploadForNonExistingFolder(srcFolderUrl, folderUrl, site);

                        // The rename counts as handled, so nothing is rethrown and soapResult
                        // stays null.
                        goodResult = true;
                    }
                    else if (ex2.ErrorCode == -620 || ex2.ErrorCode == -621 || 
                        ex2.ErrorDetails?.StartsWith("The remote server returned an error: (404) Not Found", StringComparison.CurrentCultureIgnoreCase) == true ||
                        ex2.ErrorDetails?.Contains("REQUEST URI TOO LONG") == true)
                    {
                        Logger.Warn("Triyng to move non-existing folder on storage. Path: {0}", ESFile.Name);

                        _messenger.Send(new NotificationMessage(NotificationLevel.Warning, "Error renaming folder '" + ESFile.OldName + "' to '" + ESFile.Name + "'. " + ex2.Message + ". Uploading files to server.")
                        {
                            Source = Item
                        });

                        // need to upload content of local folder (even if empty to have destination folder)
                        InsertUploadForNonExistingFolder(srcFolderUrl, folderUrl, site);

                        goodResult = true;
                    }
                    else if (ex2.ErrorCode == -830)
                    {
                        // Retries by rethrowing until FailedAttempts exceeds 5. Values 0 to 5 give
                        // 'Attempt - 1' to 'Attempt - 6'; at 6 the folder is uploaded as new.
                        if (Item.FailedAttempts > 5)
                        {
                            Logger.Warn("Triyng to move folder with checked out file(s) inside. Path: {0}", ESFile.Name);

                            _messenger.Send(new NotificationMessage(NotificationLevel.Warning, "Error renaming folder '" + ESFile.OldName + "' to '" + ESFile.Name + "'. " + ex2.Message + ". Uploading as new.")
                            {
                                Source = Item
                            });

                            // The last argument, true, is forwarded to
                            // InsertUploadOfContentForExistingFolder, so the old folder is kept.
                            InsertUploadForNonExistingFolder(srcFolderUrl, folderUrl, site, true);

                            goodResult = true;
                        }
                        else
                        {
                            Logger.Warn("Triyng to move folder with checked out file(s) inside. Path: {0}", ESFile.Name);

                            _messenger.Send(new NotificationMessage(NotificationLevel.Warning,
                                $"Error renaming folder '{ESFile.OldName}' to '{ESFile.Name}'. {ex2.Message}. Attempt - {Item.FailedAttempts + 1}")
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

            // Null when the paths matched or when a handled error replaced the server rename.
            return soapResult;
        }

        // *****************************************************************************

        protected override void PostProcessSyncFile(bool isSuccess, ESFiles ESFile, DownloadsDbContext dFiles)
        {
            // Base post-processing runs first; the records are renamed only when the sync
            // succeeded.
            base.PostProcessSyncFile(isSuccess, ESFile, dFiles);

            if (isSuccess)
            {
                StorageSettings site = Item.StorageItem.Root.StorageInfo.ToStorageConfig();
                var fileUrl = ESFile.FileURL;

                var srcFileUrl = site.GetServerPath(ESFile.OldName);

                // Unlike the file task, these renames take the folder's contents along by passing
                // isFolder as true.
                dFiles.RenameAllFiles(ESFile.OldName, ESFile.Name, srcFileUrl, fileUrl, isFolder: true);
                dFiles.RenameAllFilesInProgress(ESFile.OldName, ESFile.Name, srcFileUrl, fileUrl, isFolder: true);

                // Sync options and folder settings are keyed by server URL, so they are renamed by
                // URL.
                dFiles.RenameAllSyncOptions(srcFileUrl, fileUrl);
                dFiles.RenameAllFoldersSettings(srcFileUrl, fileUrl);
            }
        }

        // *****************************************************************************

        private List<ESFiles> InsertUploadOfContentForExistingFolder(string OldPath, string NewPath, StorageSettings site, bool skipDeleteSource = false)
        {
            // Builds the queue items only; the caller enqueues them.
            var ret = new List<ESFiles>();

            // Both URLs must start with site.Url. The remainder, with slashes turned to
            // backslashes and placed after site.Name, gives the local path: site.Url followed by
            // old/sub gives site.Name\old\sub.
            var folderOldLocalPath = site.Name + "\\" + OldPath.Substring(site.Url.Length).Replace("/", "\\");
            var newFileLocalPath = site.Name + "\\" + NewPath.Substring(site.Url.Length).Replace("/", "\\");
            // Reads the stored records rather than the disk, so it must run before the caller
            // removes the old folder's records.
            var files = DownloadsDb.FindAllFiles(f => f.Name.StartsWith(folderOldLocalPath + "\\"));

            foreach (var file in files)
            {
                // Keeps only direct children. For folderOldLocalPath Docs\old (length 8),
                // Docs\old\a.txt has its last backslash at index 8 and is kept, while
                // Docs\old\sub\a.txt has it at 12 and is skipped; deeper items get no item of
                // their own.
                if (file.Name.LastIndexOf("\\") == folderOldLocalPath.Length)
                {
                    if (file.Type == (int)EsFileType.File)
                    {
                        // A file becomes an Add at the new path; its URL keeps the part after
                        // OldPath, which assumes the stored URL begins with OldPath.
                        ret.Add(new Files()
                        {
                            FileAction = QueueFileAction.Add,
                            Type = file.Type,
                            Name = newFileLocalPath + "\\" + file.FileName,
                            FileName = file.FileName,
                            FileURL = NewPath + file.FileURL.Substring(OldPath.Length),
                            EventSource = (int)EventSource.SyncEngine
                        });
                    }
                    else if (file.Type == (int)EsFileType.Folder)
                    {
                        // A subfolder becomes an Update from its old name to the new path rather
                        // than an Add, so its contents are not listed here.
                        ret.Add(new Files()
                        {
                            FileAction = QueueFileAction.Update,
                            Type = file.Type,
                            OldName = file.Name,
                            Name = newFileLocalPath + "\\" + file.FileName,
                            FileName = file.FileName,
                            FileURL = NewPath + file.FileURL.Substring(OldPath.Length),
                            EventSource = (int)EventSource.SyncEngine
                        });
                    }
                }
            }

            // Appended last, so the old folder's removal comes after every item that copies its
            // content.
            if (!skipDeleteSource)
            {
                ret.Add(new Files()
                {
                    FileAction = QueueFileAction.Remove,
                    Type = (int)EsFileType.Folder,
                    Name = folderOldLocalPath,
                    FileName = folderOldLocalPath.Substring(folderOldLocalPath.LastIndexOf("\\") + 1),
                    FileURL = OldPath,
                    EventSource = (int)EventSource.SyncEngine
                });
            }

            return ret;
        }

        // *****************************************************************************

        private void InsertUploadForNonExistingFolder(string OldPath, string NewPath, StorageSettings site, bool skipDeleteSource = false)
        {
            // Same URL-to-local-path mapping as InsertUploadOfContentForExistingFolder; NewPath
            // must start with site.Url.
            var newFileLocalPath = site.Name + "\\" + NewPath.Substring(site.Url.Length).Replace("/", "\\");
            var ESFile = new ESFiles()
            {
                FileAction = QueueFileAction.Add,
                Type = (int)EsFileType.Folder,
                Name = newFileLocalPath,
                FileName = newFileLocalPath.Substring(newFileLocalPath.LastIndexOf("\\") + 1),
                FileURL = NewPath,
                EventSource = (int)EventSource.SyncEngine
            };

            var listOfFiles = InsertUploadOfContentForExistingFolder(OldPath, NewPath, site, skipDeleteSource);
            // Placed first in the batch, ahead of its children and the old folder's removal.
            listOfFiles.Insert(0, ESFile);
            _uploadQueueService.EnqueueUploadItems(listOfFiles, null, SyncType.Default);

            var folderOldLocalPath = site.Name + "\\" + OldPath.Substring(site.Url.Length).Replace("/", "\\");
            // Drops the stored records under the old folder path, but not the old folder's own
            // record. This must follow the batch build, because
            // InsertUploadOfContentForExistingFolder reads those records.
            DownloadsDb.RemoveFilesStartsWith(folderOldLocalPath + "\\");
        }

        // *****************************************************************************
    }
}
