/*
 * Applies a server-side folder deletion to the local sync folder and the downloads database. When
 * the local directory is gone, only the database records are dropped. When it exists, a reupload
 * check may keep the folder, or hand its direct children to the base file deletion. Otherwise the
 * server is queried. A successful query leaves the folder and creates or refreshes its record. A
 * SoapHandlerException from the query leads handleApiError to delete the folder and then clear
 * every record under it through RemoveFolderFromDb.
 */
using System.Collections.Generic;
using System.IO;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.ContextMenuEx.Model;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.Sync;
using GalsaRio.Common;
using GalsaRio.Common.Utils;
using GalaSoft.MvvmLight.Messaging;

#pragma warning disable 4014

namespace DorviVio.Windows.Sync.Tasks.Remote
{
    public class DeleteFolderSyncTask : DeleteFileSyncTask
    {
        /// <summary>
        /// Message id that handleApiError sends, together with the serialized item, to a window
        /// found by its title.
        /// </summary>
        private const uint WM_DELETE_STRING = 1043;

        public DeleteFolderSyncTask(FileActivitySyncItem item, CommonService commonService,
            Common.Interfaces.ApiClient.IDriveFilesApi driveFilesApi, IFileActivityHandler fileActivityHandler, 
            IDbContextHelper dbContextHelper, IMessenger messenger)
            : base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper, messenger)
        {
            IsDelete = true;
        }

        protected override FileProcessResult ProcessSyncFile(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            bool result = true;
            var storageName = ((StorageItem)Item.StorageItem.Root).Title;
            // Local path of the folder; for example, RootPath "C:\Sync" and Name "Docs\A" give
            // "C:\Sync\Docs\A".
            var FilePath = Path.Combine(RootPath, ESFile.Name);

            // skip item doesn't exist - no need to delete something that doesn't exist
            if (Directory.Exists(FilePath))
            {
                // Any result not listed below falls through to the server check.
                switch (CheckESFileForReupload(ESFile, FilePath))
                {
                    case CheckESFileForReuploadResult.LocalFileNewer:
                        // A newer local copy wins, so the folder is reuploaded instead of deleted.
                        ReuploadDeleteItem(ESFile, dFiles);
                        return FileProcessResult.SUCCESS;
                    case CheckESFileForReuploadResult.FileInUploadQueue:
                        return FileProcessResult.SUCCESS;
                    case CheckESFileForReuploadResult.FolderContainFilesInUploadQueue:
                        // Picks only direct children: for Name "Docs", "Docs\a.txt" has its last
                        // backslash at index 4, equal to Name.Length, and matches;
                        // "Docs\Sub\b.txt" has it at 8 and does not.
                        List<ESFiles> stuff = dFiles.FindAllFiles(f => f.Name.StartsWith(ESFile.Name + "\\") && f.Name.LastIndexOf("\\") == ESFile.Name.Length);
                        for (int index = 0; index < stuff.Count; index++)
                        {
                            // Each child copy is flagged as part of a deleted directory before the
                            // base deletion runs on it; the folder itself stays in place and the
                            // task still reports success.
                            ESFiles newFile = new Files(stuff[index]);
                            newFile.Action = 2;
                            newFile.FileAction = QueueFileAction.FILE_ACTION_DELETED_DIRECTORY;
                            newFile.EventSource = 200;
                            // Each pass runs the base file deletion on the child record.
                            base.ProcessSyncFile(newFile, dFiles);
                        }
                        return FileProcessResult.SUCCESS;
                }

                try
                {
                    // The blocking .Result wraps a server failure in an AggregateException, which
                    // is why both catch blocks below exist.
                    var fileInfo = DriveFilesApi.GetFileInfo(storageName, ESFile.FileURL).Result.Result;
                    ESFiles newFile = null;
                    newFile = dFiles.FindOneFileByName(ESFile.Name);
                    if (newFile != null)
                    {
                        // The update takes the server size and times from the record just found by
                        // name, not from fileInfo.
                        dFiles.UpdateFile(new Files(ESFile), file =>
                        {
                            file.ServerSize = newFile.ServerSize;
                            file.ServerLMT = newFile.ServerLMT;
                            file.ServerCreationTime = newFile.ServerCreationTime;
                        });
                    }
                    else
                    {
                        var item = Item.StorageItem;
                        // No record exists yet, so one is built from the server info; its Name
                        // comes from the storage item's relative path rather than from
                        // ESFile.Name.
                        ESFiles newEntry = new ESFiles
                        {
                            Name = item.RelativePath,
                            FileName = fileInfo.FileName,
                            FileURL = fileInfo.ServerPath,
                            ServerSize = fileInfo.ServerSize,
                            ServerLMT = fileInfo.ServerTime,
                            ServerCreationTime = fileInfo.ServerCreationTime,
                            Action = 0,
                            FileAction = QueueFileAction.FILE_ACTION_NONE,
                            EventSource = 200,
                            LocalSize = FSUtil.GetFileLength(FilePath, item.Size),
                            LocalLMT = File.GetLastWriteTimeUtc(FilePath)
                        };
                        if (newEntry != null)
                        {
                            dFiles.AddFile(newEntry);
                        }

                    }
                }
                catch (SoapHandlerException)
                {
                    handleApiError(ESFile, dFiles, FilePath, storageName, ref result);
                }
                catch (System.AggregateException ae)
                {
                    // Handle rethrows any inner exception the predicate returns false for, so only
                    // SoapHandlerException is absorbed here.
                    ae.Handle(_ex => {
                        if (_ex is SoapHandlerException)
                        {
                            return handleApiError(ESFile, dFiles, FilePath, storageName, ref result);
                        }
                        return false;
                    });
                }
            }
            else
            {
                // item server shared state that we need to delete, item itself seems to be deleted somehow
                RemoveFolderFromDb(ESFile, dFiles);
            }

            // result turns false only when handleApiError fails to delete the folder.
            if (!result)
            {
                return FileProcessResult.FAIL;
            }

            return FileProcessResult.SUCCESS;
        }

        /// <summary>
        /// Deletes the local folder after a server failure and reports the outcome through result;
        /// returning true lets AggregateException.Handle treat the exception as handled.
        /// </summary>
        private bool handleApiError(ESFiles ESFile, DownloadsDbContext dFiles, string FilePath, string storageName, ref bool result)
        {
            // For a reparse point, the folder path and storage name go as XML to another window
            // before the delete, with a 500 ms pause afterwards.
            if((File.GetAttributes(FilePath) & FileAttributes.ReparsePoint) != 0)
            {
                ExplorerDataItem workspaceItem = new ExplorerDataItem();
                workspaceItem.Extra = storageName;
                workspaceItem.Files = new List<string> { FilePath };
                var xmlWorkspaceItem = XmlUtil.SerializeToXml(workspaceItem, true);
                WinApiProvider.SendMessageBool(WinApiProvider.FindWindow(null, "@@MELNOLIX ShareSyncWin@@"), WM_DELETE_STRING, 0, xmlWorkspaceItem);
                System.Threading.Thread.Sleep(500);
            }
            result = WinApiProvider.DeleteFile(FilePath);

            if (result)
            {
                RemoveFolderFromDb(ESFile, dFiles);
            }
            else
            {
                // The error is set only on the in-memory ESFile; no database update happens here.
                ESFile.Error = true;
                ESFile.ErrorMessage = "Error deleting folder.";
            }

            return true;
        }

        /// <summary>
        /// Removes the folder and everything below it from every table. Local names use "\" and
        /// server URLs use the storage's separator. The trailing separator keeps siblings safe: for
        /// "Docs" it matches "Docs\x" but not "Docs2".
        /// </summary>
        protected void RemoveFolderFromDb(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            dFiles.RemoveFile(ESFile.Name, false);
            dFiles.RemoveFilesStartsWith(ESFile.Name + "\\", false);
            dFiles.RemoveFileInProgress(ESFile.Name, false);
            dFiles.RemoveFilesInProgressStartsWith(ESFile.Name + "\\", false);
            dFiles.RemoveSyncOptions(ESFile.FileURL, false);
            dFiles.RemoveSyncOptionsStartsWith(ESFile.FileURL + Item.StorageItem.Root.StorageInfo.PathSeparator, false);
            dFiles.RemoveFolderSettings(ESFile.FileURL);
            dFiles.RemoveFolderSettingsStartsWith(ESFile.FileURL + Item.StorageItem.Root.StorageInfo.PathSeparator, false);
        }
    }
}
