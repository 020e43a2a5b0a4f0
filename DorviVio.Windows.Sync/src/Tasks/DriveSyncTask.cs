/*
 * Runs one sync pass for a single drive and fans it out into per-folder sync tasks. Process checks
 * local free space, then ProcessSite creates the drive's local folder, asks GetFoldersForSync for
 * the folder URLs to sync, queues a removal if write or download rights are gone, and queues one
 * FolderSyncTask item per folder as a child of this item. GetFoldersForSync merges folders chosen
 * by sync options with never-synced, forced, restricted, broken-link and erroring folders from the
 * downloads database. When the item carries FolderSyncTraceParameters, a trace of the drive and
 * its folders is sent through the messenger. An overlay update is sent whenever the item has a
 * storage item, even after a failure.
 */
using DorviVio.Desktop.UI.Support.Entity;
using DorviVio.Desktop.UI.Support.Message;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters;
using GalsaRio.Common;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace DorviVio.Windows.Sync.Tasks
{
    public class DriveSyncTask : FileActivitySyncTask
    {

        /// <summary>
        /// Publishes overlay updates and drive trace results.
        /// </summary>
        private IMessenger _messenger;
        /// <summary>
        /// Used for the drive overflow check before any folder work starts.
        /// </summary>
        private SyncCommonService _syncCommonService;

        public DriveSyncTask(
            FileActivitySyncItem item,
            CommonService commonService,
            StorageSoapHandler storageSoap,
            IFileActivityHandler fileActivityHandler,
            IDbContextHelper dbContextHelper,
            SyncCommonService syncCommonService,
            IMessenger messenger)
            : base(item, commonService, storageSoap, fileActivityHandler, dbContextHelper)
        {
            _messenger = messenger;
            _syncCommonService = syncCommonService;
        }

        /// <summary>
        /// Returns without sending anything when SyncItem is null; a storage item that is not a
        /// RootItem is skipped but still gets the overlay message in the finally block.
        /// </summary>
        protected override void Process()
        {
            if (SyncItem == null)
            {
                return;
            }

            RootItem site = SyncItem.StorageItem as RootItem;
            try
            {
                if (site != null)
                {
                    Logger.Info($"Drive: {site}");
                    // Throws IOException when local space is low, which skips ProcessSite; the
                    // finally block still runs.
                    CheckFolderForEnoughSpace(site.StorageInfo.Url);
                    Logger.Info("Start process drive - {0}", site.Title);
                    ProcessSite(site);
                    Logger.Info("End process drive - {0}", site.Title);
                }
            }
            finally
            {
                // Uses Item, not SyncItem, to pick the overlay target.
                if (Item.StorageItem != null)
                {
                    _messenger.Send(new UpdateOverlayMessage(Item.StorageItem));
                }
            }
        }

        private void ProcessSite(RootItem driveItem)
        {
            try
            {
                _syncCommonService.CheckDriveOverflow(driveItem.Title);
                PrepareEvnironment(driveItem);

                List<string> foldersForSync = GetFoldersForSync(driveItem);

                // Check has allow write
                if (foldersForSync != null && foldersForSync.Count > 0 && !CheckHasPermissions(driveItem))
                {
                    var removeAllFolders = new MultiItemsFileActivityItem(new List<StorageItem> { driveItem })
                    {
                        Action = FileActivityAction.RemoveFromSync
                    };
                    FileActivityHandler?.AddToQueue(removeAllFolders);
                    Logger.Warn("Drive '" + driveItem.Title + "' permissions changed, not allow sync anymore! All synced files will be unsync.\n\t - " + string.Join("\n\t - ", foldersForSync));
                }

                if (!CancellationToken.IsCancellationRequested)
                {

                    // The trace is built on every pass but only sent when the item carries trace
                    // parameters.
                    DriveDataEntity driveTrace = new DriveDataEntity()
                    {
                        Drive = new DriveEntity() {  Id = driveItem.StorageInfo.GetDriveId(), Name = driveItem.Title},
                        Name = driveItem.Title,
                        Location = driveItem.Location,
                        Url = driveItem.FullPathWithTitle
                    };

                    foreach (string folderUrl in foldersForSync)
                    {
                        FolderItem folderItem = null;
                        // The root path is the storage URL minus its trailing separator, so it is
                        // never longer than the URL and maps to the drive itself; for example, a
                        // URL "x/d/" gives a root "x/d" of length 3, which is at most 4.
                        if (folderUrl.Length <= driveItem.StorageInfo.Url.Length)
                        {
                            folderItem = driveItem;
                        }
                        else
                        {
                            folderItem = GetFolderItem(folderUrl, driveItem);
                        }
                        FileActivitySyncItem syncItem = new FileActivitySyncItem(typeof(FolderSyncTask), folderItem);

                        // Trace parameters are passed down to each folder task, and only non-root
                        // folders are added to the trace.
                        if (Item.Parameters is FolderSyncTraceParameters)
                        {
                            syncItem.Parameters = Item.Parameters;

                            if (folderItem != driveItem)
                            {
                                driveTrace.Add(new FolderDataEntity()
                                {
                                    Name = folderItem.Title,
                                    Location = folderItem.Location,
                                    Url = folderItem.FullPathWithTitle,
                                    Parent = driveTrace
                                });
                            }
                        }

                        // Each folder task receives the full folder list, not only its own folder.
                        syncItem.FoldersToProcess.AddRange(foldersForSync);
                        // The child is registered with this item before it is queued.
                        Item.AddChildItem(syncItem);
                        FileActivityHandler.AddToQueue(syncItem);
                    }

                    if (Item.Parameters is FolderSyncTraceParameters)
                    {
                        _messenger.Send(new DriveSyncTraceResultMessage(driveTrace.Drive.Id, driveTrace));
                    }
                }
            }
            catch (SyncAbortException se)
            {
                // Only SyncAbortException is rewrapped here; any other exception propagates
                // unchanged.
                throw new SyncAbortException(se);
            }
        }

        private bool CheckHasPermissions(RootItem driveItem)
        {
            // True only when the storage allows both writing and downloading and is not a user
            // backup; a null drive or null StorageInfo gives false.
            return driveItem != null && driveItem.StorageInfo?.IsCanWrite == true && driveItem != null && driveItem.StorageInfo?.IsAllowDownload == true && !driveItem?.StorageInfo?.IsUserBackup == true;
        }

        /// <summary>
        /// Returns an empty list for a null drive; otherwise the folder URLs are returned without
        /// trailing separators, deduplicated and sorted so a parent sorts before the folders under
        /// it.
        /// </summary>
        private List<string> GetFoldersForSync(RootItem driveItem)
        {
            List<string> list = new List<string>();
            if (driveItem != null)
            {
                DownloadsDbContext dFiles = DownloadsDb;

                StorageInfo storage = driveItem.StorageInfo;
                dFiles.ClearAllFolderSettingsNotFoundStartsWith(storage.Url);
            
                string pathSeparator = storage.PathSeparator;
                string rootUrl = storage.Url; //site URL like 'http://domain/site/~drivename/'
                // For example, URL "x/d/" with separator "/" gives the root path "x/d".
                string rootPath = rootUrl.Substring(0, rootUrl.Length - pathSeparator.Length);

                // A synced root stands for the whole drive, so no per-folder selection is made.
                SyncOptions soRootSyncOptions = dFiles.FindOneSyncOptionsByUrl(rootPath);
                if (soRootSyncOptions != null && soRootSyncOptions.IsSynced)
                {
                    //This site is valid for sync
                    list.Add(rootPath);
                }
                else
                {
                    List<SyncOptions> allSyncOptionsForDrive = dFiles.FindAllSyncOptionsStartsWith(rootUrl).FindAll(so => so.IsSynced);
                    // An entry lies directly under the root when its last separator sits at index
                    // rootPath.Length; for root "x/d" (length 3), "x/d/a.txt" has its last "/" at
                    // 3, so the whole root is synced.
                    if (allSyncOptionsForDrive.FindAll(so => so.FileUrl.LastIndexOf(pathSeparator) == rootPath.Length).Count > 0)
                    {
                        list.Add(rootPath);
                    }
                    else
                    {
                        // Sorting puts each entry before the entries that extend it, so the loop
                        // meets the highest folder first.
                        allSyncOptionsForDrive.Sort((s1, s2) => s1.FileUrl.CompareTo(s2.FileUrl));
                        while (allSyncOptionsForDrive.Count > 0)
                        {
                            SyncOptions sItem = allSyncOptionsForDrive[0];
                            allSyncOptionsForDrive.RemoveAt(0);
                            // A synced folder covers everything below it: from "x/d/a", "x/d/a/b"
                            // and "x/d/a/c.txt" only "x/d/a" is kept.
                            if (sItem.IsFolder)
                            {
                                if (!list.Contains(sItem.FileUrl))
                                {
                                    list.Add(sItem.FileUrl);
                                }
                                allSyncOptionsForDrive.RemoveAll(so => so.FileUrl.StartsWith(sItem.FileUrl + pathSeparator));
                            }
                            else
                            {
                                // A synced file pulls in its parent folder, and everything under
                                // that folder is dropped; a URL with no separator adds nothing.
                                int idx = sItem.FileUrl.LastIndexOf(pathSeparator);
                                if (idx != -1)
                                {
                                    string folderUrl = sItem.FileUrl.Substring(0, idx);
                                    if (!list.Contains(folderUrl))
                                    {
                                        list.Add(folderUrl);
                                    }
                                    allSyncOptionsForDrive.RemoveAll(so => so.FileUrl.StartsWith(folderUrl + pathSeparator));
                                }
                            }
                        }
                    }

                }

                //Search for a dirty folders and files
                List<string> cFolders = dFiles.FindAllFolderSettings(fs => fs.FolderUrl.ToLower().StartsWith(rootUrl.ToLower()))
                    .FindAll(fs => (fs.LastSyncTime == DateTime.MinValue && !fs.LastEventId.HasValue) || fs.IsForceSync)
                    .ConvertAll(f => f.FolderUrl);

                List<RestrictedFolder> restrictedFolders = dFiles.GetAllRestrictedFoldersForSite(rootUrl);
                cFolders.AddRange(restrictedFolders.ConvertAll(f => f.FolderUrl));

                // This also deletes broken links locally and records them as new restricted
                // folders, so the list fetched just above does not contain them yet.
                List<RestrictedFolder> foldersWithReparsePoint = GetFoldersWithBrokenLink(dFiles, storage.ToStorageConfig());
                cFolders.AddRange(foldersWithReparsePoint.ConvertAll(f => f.FolderUrl));


                // Only files whose local name starts with the storage name and a backslash and
                // that carry an error flag are considered.
                List<ESFiles> filesWithError = dFiles.FindAllFiles(f => f.Name.StartsWith(storage.Name + "\\") && f.Error);
                List<string> foldersWithErrors = new List<string>();
                foreach (ESFiles fe in filesWithError)
                {
                    SyncOptions soFile = dFiles.FindOneSyncOptionsIsSyncedByUrl(fe.FileURL, false);
                    if (soFile.IsSynced)
                    {
                        // For a file, the folder is the URL up to its last separator.
                        string folderUrl = fe.IsFolder ? fe.FileURL : fe.FileURL.Substring(0, fe.FileURL.LastIndexOf(pathSeparator));
                        if (!foldersWithErrors.Contains(folderUrl))
                        {
                            foldersWithErrors.Add(folderUrl);
                        }
                    }

                }

                // Settings of each erroring folder are removed before the folder is queued again.
                foldersWithErrors.ForEach(bf =>
                {
                    dFiles.RemoveFolderSettings(bf);
                });

                cFolders.AddRange(foldersWithErrors);

                foreach (string cFolder in cFolders)
                {
                    string folderUrl = cFolder;
                    // Trimming the separator lets "x/d/a/" and "x/d/a" dedupe to one entry.
                    if (folderUrl.EndsWith(pathSeparator))
                    {
                        folderUrl = folderUrl.Substring(0, folderUrl.Length - pathSeparator.Length);
                    }

                    if (!list.Contains(folderUrl))
                    {
                        list.Add(folderUrl);
                    }
                }


                list.Sort((f1, f2) => f1.CompareTo(f2));
            }


            return list;
        }

        /// <summary>
        /// Creates the drive's local folder, named after the drive title under RootPath, when it
        /// does not exist yet; an existing folder is left as is.
        /// </summary>
        public void PrepareEvnironment(RootItem driveItem)
        {
            if (driveItem != null)
            {
                string directoryInRoot = driveItem.Title;
                string driveFullPath = Path.Combine(RootPath, directoryInRoot);
                if (!Directory.Exists(driveFullPath))
                {
                    // The folder is marked as in progress so that local file watchers ignore the
                    // creation. The mark is added and removed with a path relative to RootPath.
                    FilesInProgressUtil.Instance.AddFileInProgress(driveFullPath.Substring(RootPath.Length));
                    try
                    {
                        Logger.Info("Storage folder created for storage: " + driveItem.Title);
                        Directory.CreateDirectory(driveFullPath);
                    }
                    finally
                    {
                        FilesInProgressUtil.Instance.RemoveFileInProgress(driveFullPath.Substring(RootPath.Length));
                    }
                }
            }
        }

        /// <summary>
        /// Builds a parent chain of FolderItems from a URL below the drive. Example with drive
        /// FileUrl "x/d", separator "/" and URL "x/d/a/b": the relative path "/a/b" splits into "",
        /// "a", "b"; the leaf "b" gets the URL, the array shrinks to "", "a"; at i=1 "b" gets
        /// parent "a", and at i=0 "a" gets the drive as parent, while the item made for "" is
        /// discarded. Ancestors carry only a title, not a FileUrl.
        /// </summary>
        public static FolderItem GetFolderItem(string fileUrl, RootItem driveItem)
        {
            string relativePath = fileUrl.Substring(driveItem.FileUrl.Length);
            // Each character of a multi-character separator splits on its own.
            string[] folders = relativePath.Split(driveItem.StorageInfo.PathSeparator.ToCharArray());

            // An empty relative path returns the drive itself; the split then leaves one empty
            // element, the resize empties it and the loop does not run.
            FolderItem lastFolderItem = string.IsNullOrEmpty(relativePath) 
                ? driveItem
                : new FolderItem(folders[folders.Length - 1])
                { 
                    FileUrl = fileUrl 
                };

            FolderItem result = lastFolderItem;
            FolderItem parent = result;
            Array.Resize(ref folders, folders.Length - 1);

            for (int i = folders.Length - 1; i > -1; i--)
            {
                FolderItem folder = new FolderItem(folders[i]);
                if (i == 0)
                {
                    parent.Parent = driveItem;
                }
                else
                {
                    parent.Parent = folder;
                }

                parent = folder;
            }

            // Covers a leaf that the loop never linked; a RootItem keeps its own parent.
            if (result.Parent == null && !(result is RootItem))
            {
                result.Parent = driveItem;
            }

            return result;
        }

        /// <summary>
        /// Looks up the database record for the URL and measures free bytes on the volume holding
        /// its local path. Nothing happens when the record is missing, the free space query fails
        /// or space is at least MinFreeSpace; otherwise the record is flagged with the no-space
        /// error and the method throws.
        /// </summary>
        public void CheckFolderForEnoughSpace(string folderUrl)
        {
            var dFiles = DownloadsDb;
            var file = dFiles.FindOneFileByUrl(folderUrl);
            ulong localBytes;
            if (file != null && WinApiProvider.DriveFreeBytes(Path.Combine(RootPath, file.Name), out localBytes) && localBytes < CommonService.MinFreeSpace)
            {
                try
                {
                    file.Error = true;
                    file.ErrorMessage = LocaleStrings.Instance.ErrorDownloadNoSpace;
                    // A failed save is only logged, so the IOException below is still thrown.
                    dFiles.SaveChanges();
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
                // HRESULT of ERROR_DISK_FULL
                throw new IOException(LocaleStrings.Instance.ErrorDownloadNoSpace, -2147024784);
            }
        }

        /// <summary>
        /// Scans only the immediate subfolders of the drive's local folder. A reparse point that
        /// cannot be listed has its database records removed, is deleted and is recorded as a
        /// restricted folder that will be synced again; any failure while enumerating is swallowed,
        /// returning what was found so far.
        /// </summary>
        private List<RestrictedFolder> GetFoldersWithBrokenLink(DownloadsDbContext dFiles, StorageSettings site)
        {
            List<RestrictedFolder> brokenFolders = new List<RestrictedFolder>();
            string localFolderFullPath = Path.Combine(RootPath, site.Name);
            try
            {
                string[] dirs = Directory.GetDirectories(localFolderFullPath); //all folders
                for (int i = 0; i < dirs.Length; i++)
                {
                    if ((File.GetAttributes(dirs[i]) & FileAttributes.ReparsePoint) != 0 /*reparse point (symbolic link)*/)
                    {
                        try
                        {
                            Directory.GetFiles(dirs[i]); //try access the folder...
                        }
                        catch
                        {
                            //problems while accessing this folder -> local folder in erroneous state
                            string relativeFolder = dirs[i].Substring(Path.Combine(RootPath, site.Name).Length + 1);
                            string folder = site.Name + "\\" + relativeFolder;
                            // Marked in progress so local watchers ignore the deletion below.
                            FilesInProgressUtil.Instance.AddFileInProgress(folder);
                            try
                            {
                                dFiles.RemoveFile(folder, false);
                                dFiles.RemoveFilesStartsWith(folder + "\\");
                                Directory.Delete(dirs[i]);
                            }
                            finally
                            {
                                FilesInProgressUtil.Instance.RemoveFileInProgress(folder);
                            }

                            // Builds the remote URL from the relative local path, converting
                            // backslashes when the storage uses another separator.
                            string siteFolderUrl = site.Url + relativeFolder;
                            if (site.PathSeparator != "\\")
                            {
                                siteFolderUrl = siteFolderUrl.Replace("\\", site.PathSeparator);
                            }
                            // A minimum sync time and no event id make the folder match the
                            // never-synced case in GetFoldersForSync on later passes.
                            RestrictedFolder f = new RestrictedFolder()
                            {
                                FolderUrl = siteFolderUrl,
                                LastSyncTime = DateTime.MinValue,
                                LastEventId = null
                            };

                            dFiles.RestrictedFolders.Add(f);
                            dFiles.SaveChanges();

                            brokenFolders.Add(f);
                        }
                    }
                }
            }
            catch
            {
            }

            return brokenFolders;
        }
    }
}
