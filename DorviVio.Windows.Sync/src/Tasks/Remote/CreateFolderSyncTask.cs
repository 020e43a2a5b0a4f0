/*
 * Creates a local folder for a remote folder event and records it. ProcessSyncFile does work only
 * when the folder is missing under RootPath. It then fetches check-out data from the server and
 * registers each missing ancestor folder as in progress while the folder is created. It stamps the
 * folder with server times and adds a FolderSettings row, then clears the in-progress marks.
 * PostProcessSyncFile stores the ESFile, including any values set during processing.
 */
#region

using System;
using System.IO;
using System.Collections.Generic;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Models;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.Sync;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;

#endregion

namespace DorviVio.Windows.Sync.Tasks.Remote
{
    public class CreateFolderSyncTask : RemoteFileSyncTask
    {
        public CreateFolderSyncTask(FileActivitySyncItem item, CommonService commonService, IDriveFilesApi driveFilesApi,
            IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper,
            IMessenger messenger) : base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper,
            messenger)
        {
        }

        protected override FileProcessResult ProcessSyncFile(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            // The storage root title is the first path segment under RootPath and the drive name
            // passed to the API.
            var drive = Item.StorageItem.Root.Title;
            var localPath = Path.Combine(RootPath, ESFile.Name);
            if (!Directory.Exists(localPath))
            {
                // The API call is waited on synchronously. Its check-out fields are copied onto
                // ESFile so that the record added in PostProcessSyncFile carries them.
                var fileInfo = DriveFilesApi.GetFileInfo(drive, Item.StorageItem.FileUrl).Result.Result;
                ESFile.CheckedOutBy = fileInfo.CheckOutBy;
                ESFile.CheckedOutLock = fileInfo.CheckedOutLock;

                // This keeps the part of the path after RootPath\drive, with a leading backslash.
                // Example: RootPath C:\R, drive D and name D\a\b\c give \a\b\c.
                var relativeLocation = localPath.Substring(Path.Combine(RootPath, drive).Length);

                var list = new List<string>();

                // The loop strips one trailing segment per pass and collects the ancestors that do
                // not exist yet. For \a\b\c it checks \a\b and then \a, adding D\a\b and D\a if
                // they are missing. The empty string is skipped, and the loop stops once no
                // backslash is left.
                while (relativeLocation.LastIndexOf("\\") != -1)
                {
                    relativeLocation = relativeLocation.Substring(0, relativeLocation.LastIndexOf("\\"));
                    if (!string.IsNullOrEmpty(relativeLocation)
                        && !Directory.Exists(Path.Combine(RootPath, drive) + relativeLocation))
                    {
                        list.Add(drive + relativeLocation);
                    }
                }

                // The list runs from the innermost folder outward, so walking it backwards marks
                // the outermost folder (D\a) first.
                for (var i = list.Count - 1; i >= 0; i--)
                {
                    Logger.LogI("processed folder with path: " + list[i]);
                    FilesInProgressUtil.Instance.AddFileInProgress(list[i]);
                }

                // The folder's existence is checked again just before creating it, because the
                // ancestor marking above happens in between.
                var isLocalDirExist = Directory.Exists(localPath);

                if (!isLocalDirExist)
                {
                    Directory.CreateDirectory(localPath);

                    // The server times are applied right after creation so the new folder shows
                    // the server's modification and creation times.
                    FSUtil.SetTime(localPath, ESFile.ServerLMT, ESFile.ServerCreationTime);

                    var dInfo = new DirectoryInfo(localPath);

                    // Set local LMT to prevent current runnning cycle incorrectly detect its changes
                    ESFile.LocalLMT = dInfo.LastWriteTimeUtc;
                }

                var basePath = Item.StorageItem.Root.StorageInfo.Url;

                // A folder URL shorter than the storage root URL is replaced by the root URL, so
                // the settings row never points above the root.
                var folderUrl = ESFile.FileURL.Length < basePath.Length ? basePath : ESFile.FileURL;

                // A FolderSettings row is added when the folder was just created or when no row
                // exists yet for this URL. The MinValue sync time and null event id mark it as
                // never synced.
                if (!isLocalDirExist || !dFiles.ExistsFolderSettings(folderUrl))
                {
                    dFiles.AddFolderSettings(new FolderSettings
                    {
                        FolderUrl = folderUrl,
                        LastSyncTime = DateTime.MinValue,
                        LastEventId = null
                    });
                }

                // The in-progress marks are cleared in the same outermost-first order in which
                // they were added.
                for (var i = list.Count - 1; i >= 0; i--)
                {
                    FilesInProgressUtil.Instance.RemoveFileInProgress(list[i]);
                }
            }

            return FileProcessResult.SUCCESS;
        }

        /// <summary>
        /// This runs whatever the result is, and also when the folder already existed and
        /// ProcessSyncFile changed nothing.
        /// </summary>
        protected override void PostProcessSyncFile(FileProcessResult result, ESFiles ESFile, DownloadsDbContext dFiles)
        {
            dFiles.AddFile(ESFile);
        }
    }
}
