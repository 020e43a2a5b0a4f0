/*
 * Keeps each configured storage folder under the root path in step with the server's sync state,
 * then prunes storage folders at the top level. For each storage it collects every subfolder and
 * then every file, and walks that list backwards, so files come before folders and deeper folders
 * before their parents. Items flagged as synced but never matched are queued for upload. Unsynced
 * items that are not opened, in use or locked are queued for upload, or deleted at once when no
 * upload can be queued. The upload completion handler deletes the local copy unless its server
 * location is synced. A second pass deletes top-level folders that have no storage, or that are
 * empty and unsynced.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Tasks.Local;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using GalsaRio.Common.WinApi;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DorviVio.Windows.Sync.Tasks.Service
{
    public class ProcessUnsyncedFoldersAndFilesTask : FileActivitySyncTask
    {
        private IMessenger _messenger;
        private Configuration _configuration;
        private SyncCommonService _syncCommonService;
        private IOpenedFilesHandler _openedFilesHandler;

        public ProcessUnsyncedFoldersAndFilesTask(
            FileActivitySyncItem item,
            CommonService commonService,
            StorageSoapHandler storageSoap,
            IFileActivityHandler fileActivityHandler,
            IOpenedFilesHandler openedFilesHandler,
            IDbContextHelper dbContextHelper,
            SyncCommonService syncCommonService,
            IMessenger messenger)
            : base(item, commonService, storageSoap, fileActivityHandler, dbContextHelper)
        {
            _messenger = messenger;
            _openedFilesHandler = openedFilesHandler;
            _syncCommonService = syncCommonService;
            // The shared configuration instance is cast to the concrete Configuration, because
            // Storages and GetSiteByRelativePath are used from it.
            _configuration = (Configuration)Configuration.Instance;
        }

        /// <summary>
        /// Excludes this method from the PostSharp Log aspect; it logs its own progress through
        /// Logger.
        /// </summary>
        [Log(AttributeExclude = true)]
        protected override void Process()
        {
            Logger.Info("Start");

            try
            {
                Logger.Info("Processing storage files/folders...");
                // RootPath is the prefix cut off every full path to get the relative path used for
                // site lookup.
                var lcWorkPath = this.RootPath;
                var db = this.DownloadsDb;
                List<StorageSettings> listStorages = _configuration.Storages.ToList();

                DirectoryInfo diSrc;
                List<FileSystemInfo> fileSystemInfoList;
                foreach (var us in listStorages)
                {
                    Logger.Info(" - Storage - {0}", us.Name);

                    //no such storage
                    diSrc = new DirectoryInfo(Path.Combine(lcWorkPath, us.Name));
                    if (!diSrc.Exists)
                    {
                        Logger.Info(" -- Directory not found, skipping...");
                        continue;
                    }

                    //fsItem - folder/file
                    fileSystemInfoList = new List<FileSystemInfo>();
                    // Folders go in first and files after. GetAllFolders adds each child after its
                    // parent, so in this list every entry comes after its ancestors.
                    GetAllFolders(diSrc, ref fileSystemInfoList);
                    GetAllFiles(diSrc, ref fileSystemInfoList);
                    Logger.Info(" -- Folders/Files count - {0}", fileSystemInfoList.Count);

                    // The reverse loop visits children before parents. It also keeps j valid after
                    // the RemoveAll below, because a folder's descendants all sit at higher,
                    // already visited indices.
                    for (var j = fileSystemInfoList.Count - 1; j >= 0; j--)
                    {
                        var fsItem = fileSystemInfoList[j];
                        // A hidden folder is skipped, but its contents were collected and are
                        // still checked one by one.
                        if (FSUtil.isFileHidden(fsItem.FullName))
                            continue;

                        // GetFullPath normalises the path before the root prefix is cut off. For
                        // example, root "C:\Work" and item "C:\Work\Docs\a.txt" give
                        // "\Docs\a.txt".
                        string path = Path.GetFullPath(fsItem.FullName).Substring(lcWorkPath.Length); // from folder
                        string serverPath = _configuration.GetSiteByRelativePath(path).GetServerPath(path); // get to folder

                        var syncOptions = db.FindOneSyncOptionsIsSyncedByUrl(serverPath);
                        var isSynced = syncOptions.IsSynced;
                        var isMatched = syncOptions.IsMatched;
                        var hasSynced = syncOptions.HasSynced;
                        // The item is marked synced but has never been matched or synced, and the
                        // file cache has no entry for it. Such an item exists only locally, so it
                        // is queued as a new upload into a synced location.
                        if (isSynced && !isMatched &&
                            !hasSynced && ((FileCacheDbContext)db).FindOneFileByUrl(serverPath) == null)
                        {
                            // The result replaces isSynced. A queued item counts as synced and is
                            // left alone. If nothing was queued (the path vanished or no site
                            // matched), the item falls through to the unsynced branch below.
                            isSynced = ProcessUnsyncedFile(fsItem.FullName, true);
                        }

                        if (!isSynced)
                        {
                            if (db.ExistsOpenedFile(serverPath))
                            {
                                Logger.Debug(" -- Opened file detected '{0}', skipping...", path);
                                continue;
                            }
                            else if (db.ExistsOpenedFileStartsWith(serverPath + us.PathSeparator))
                            {
                                Logger.Debug(" -- Folder '{0}' contains opened file(s), skipping...", path);
                                continue;
                            }

                            // IsCanRemove starts as true, so removal is allowed unless a recipient
                            // of the default messenger sets it to false.
                            CheckCanRemoveFileMessage message = new CheckCanRemoveFileMessage(fsItem.FullName) { IsCanRemove = true };
                            Messenger.Default.Send(message);
                            
                            Logger.Info("File '{0}' IsCanRemove: {1}", path, message.IsCanRemove);
                            
                            if (!message.IsCanRemove)
                            {
                                Logger.Debug(" -- File in use detected '{0}', skipping...", path);
                                continue;
                            }

                            // The Restart Manager lock query runs only for files; folders get an
                            // empty list and are never skipped here.
                            var pl = File.Exists(fsItem.FullName) ? RestartManager.WhoIsLocking(fsItem.FullName) : new List<Process>();
                            if (pl.Count > 0)
                            {
                                foreach (var p in pl)
                                {
                                    Logger.Debug(" -- File '{0}' is locked by {1}, skipping...", path, p.SafeProcessName() ?? p.Id.ToString());
                                }
                                continue;
                            }

                            Logger.Debug(" -- DoRemoveUnsyncedFile handler assigned, calling for '{0}'...", path);
                            // This queues an upload through the non-sync branch. On success the
                            // local copy is deleted later by the completion handler, once the
                            // upload completes. An exception from it is rethrown and ends the
                            // whole pass in the outer catch.
                            if (ProcessUnsyncedFile(fsItem.FullName, false))
                            {
                                Logger.Debug(" -- DoRemoveUnsyncedFile handler processed for '{0}', stop processing...", path);
                            }
                            else
                            {
                                Logger.Debug(" -- Not synced '{0}', deleting...", path);

                                if (WinApiProvider.DeleteFile(fsItem.FullName))
                                {
                                    //remove exists of fsItem in other filsystem items
                                    fileSystemInfoList.RemoveAll(f => f.FullName.StartsWith(fsItem.FullName + "\\", StringComparison.InvariantCultureIgnoreCase));
                                }
                            }
                        }
                    }
                }

                Logger.Info("Processing storages...");
                // The second pass looks only at direct children of the root path, after the
                // per-item cleanup above has had its chance to empty them.
                string[] workStorages = Directory.GetDirectories(lcWorkPath);
                foreach (var workStorage in workStorages)
                {
                    Logger.Info(" - Folder - {0}", Path.GetFileName(workStorage));
                    // The folder name must equal a storage name exactly, case included; any folder
                    // without such a match is deleted.
                    var us = listStorages.Find(f => f.Name.Equals(Path.GetFileName(workStorage)));
                    if (us == null)
                    {
                        Logger.Debug(" -- Storage '{0}' not found for folder, deleting...", workStorage);
                        WinApiProvider.DeleteFile(workStorage);
                        continue;
                    }

                    var hasFiles = Directory.GetFileSystemEntries(workStorage).Length > 0;
                    // Drops the final character of the storage Url before the lookup, for example
                    // "/sites/Docs/" becomes "/sites/Docs".
                    var isSynced = db.FindOneSyncOptionsIsSyncedByUrl(us.Url.Substring(0, us.Url.Length - 1)).IsSynced;
                    Logger.Info(" -- Storage '{0}', hasFiles - {1}, isSynced - {2}", us.Name, hasFiles, isSynced);

                    if (!isSynced && !hasFiles)
                    {
                        // Here the full Url, with its last character, is the prefix, so any opened
                        // file inside the storage keeps the empty folder in place.
                        if (db.ExistsOpenedFileStartsWith(us.Url))
                        {
                            Logger.Debug(" -- Storage '{0}' has opened files, skipping...", us.Name);
                            continue;
                        }

                        Logger.Info(" -- Storage '{0}' has nothing added to sync and has no files/folders inside, deleting...", us.Name);
                        WinApiProvider.DeleteFile(workStorage);
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one rethrown from ProcessUnsyncedFile, stops the rest of
                // this run; it is logged and not rethrown.
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// Builds a FileItem for a local file or folder, queues an activity that sends it to its
        /// server path, and returns true. It returns false only when the path no longer exists or
        /// no storage matches it. isAddToSync picks a sync item bound to a task type; otherwise it
        /// uses a plain upload or create-folder activity.
        /// </summary>
        private bool ProcessUnsyncedFile(string fullPath, bool isAddToSync)
        {
            try
            {
                bool result = false;
                bool isFileExists = File.Exists(fullPath);
                // Both checks are needed because callers pass folders as well as files; exactly
                // which one is true selects the info type, size and action.
                bool isDirExists = Directory.Exists(fullPath);

                if (isFileExists || isDirExists)
                {
                    // Cut the same way as in Process, so the relative path and server path agree
                    // with the sync-option lookups made there.
                    string relativePath = fullPath.Substring(RootPath.Length);
                    //from root
                    StorageSettings site = _configuration.GetSiteByRelativePath(relativePath);
                    if (site != null)
                    {
                        string sharepsintUrl = site.GetServerPath(relativePath);

                        //get Info
                        FileSystemInfo fsInfo =
                            isFileExists
                                ? (FileSystemInfo)new FileInfo(fullPath)
                                : (FileSystemInfo)new DirectoryInfo(fullPath);
                        FileItem ti = 
                            new FileItem(Path.GetFileName(fullPath))
                            {
                                FileUrl = sharepsintUrl,
                                Modified = fsInfo.LastWriteTime,
                                Created = fsInfo.CreationTime,
                                Size = isFileExists ? ((FileInfo)fsInfo).Length : 0
                            };

                        RootItem rootItem = new RootItem(site);
                        // The parent folder is resolved against a root item for the matched
                        // storage.
                        ti.Parent = FolderItem.FindParentFolder(ti, rootItem);

                        FileActivityItem fai;
                        if (isAddToSync)
                        {
                            // The ESFiles record marks the upload as a folder when the path is a
                            // directory.
                            ESFiles ef = new ESFiles()
                            {
                                FileAction = QueueFileAction.Upload,
                                IsFolder = isDirExists,
                                Name = relativePath,
                                FileName = Path.GetFileName(fullPath),
                                FileURL = sharepsintUrl,
                                EventSource = 100
                            };

                            // create and add new upload or create folder task
                            fai = new FileActivitySyncItem(
                                isFileExists
                                    ? typeof(UploadStorageFileSyncTask)
                                    : typeof(CreateFolderSyncTask), ti)
                            {
                                ESFile = ef,
                                LocalPath = fullPath,
                                IsSyncAction = true,
                                Parameters = new UploadFileParameters()
                                {
                                    IsIgnoreSameFileContentError = true,
                                    IsOverwriteConfirmationRequired = true
                                }
                            };
                        }
                        else
                        {
                            //no local - not in sync but need to remove
                            //add upload file task to activity
                            fai = new FileActivityItem(ti)
                            {
                                Action = isFileExists ? FileActivityAction.Upload : FileActivityAction.CreateFolder,
                                LocalPath = fullPath,
                                IsSyncAction = true,
                                Parameters = new UploadFileParameters
                                {
                                    IsIgnoreSameFileContentError = true,
                                    IsOverwriteConfirmationRequired = true
                                }
                            };
                        }
                        // The handler is attached before AddToQueue, so it is already in place
                        // when the queue runs the item.
                        fai.Finished += ProcessUnsyncedFile_UploadCompleted;
                        FileActivityHandler.AddToQueue(fai);

                        Logger.Debug(" -- File upload task created for - '" + fullPath + "'");

                        result = true;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex,
                    "Error in ProcessUnsyncedFile with the following information." +
                    $"\n\tfullPath = {fullPath}" +
                    $"\n\tisAddToSync = {isAddToSync}"
                );
                throw;
            }
        }

        /// <summary>
        /// Runs when a queued activity finishes. Only a completed item is acted on; a failed or
        /// unfinished one leaves the local copy untouched.
        /// </summary>
        private void ProcessUnsyncedFile_UploadCompleted(FileActivityItem item)
        {
            try
            {
                // Detaches first, so the handler runs once per item.
                item.Finished -= ProcessUnsyncedFile_UploadCompleted;

                if (item.IsCompleted)
                {
                    // The check applies to items from both branches. An upload into a synced
                    // location keeps the local copy; any other completed upload deletes it.
                    var isSyncFolder = DownloadsDb.FindOneSyncOptionsIsSyncedByUrl(item.StorageItem.FileUrl).IsSynced;
                    //if upload to syncked folder - not remove uploaded
                    if (isSyncFolder)
                    {
                        Logger.Debug(" -- New file in synced folder uploaded successfully '" + item.LocalPath + "'...");

                    }
                    else
                    {
                        Logger.Debug(" -- Unsynced file uploaded successfully, deleting '" + item.LocalPath + "'...");
                        _syncCommonService.DeleteFile(item.LocalPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex,
                    "Error in ProcessUnsyncedFile_UploadCompleted with the following information." +
                    $"\n\titem = {item}"
                );
                throw;
            }
        }

        /// <summary>
        /// Gathers every subfolder depth-first, adding each folder's children before it descends
        /// into them. A failure is reported through the injected messenger and loses only that
        /// folder's subtree; entries gathered so far are kept.
        /// </summary>
        private void GetAllFolders(DirectoryInfo di, ref List<FileSystemInfo> _dirs)
        {
            try
            {
                var arrDirs = di.GetDirectories();
                _dirs.AddRange(arrDirs);
                foreach (var diSub in arrDirs)
                {
                    GetAllFolders(diSub, ref _dirs);
                }
            }
            catch (Exception ex)
            {
                _messenger.Send(new ProcessErrorMessage() { Error = new Exception("Error getting directory content - " + di.Name, ex) });
            }
        }
        /// <summary>
        /// Gathers every file, adding the directory's own files before it descends. If GetFiles
        /// fails, that directory's files and subtree are lost; if GetDirectories fails, its files
        /// are kept. Either failure is reported through the injected messenger.
        /// </summary>
        private void GetAllFiles(DirectoryInfo di, ref List<FileSystemInfo> _files)
        {
            try
            {
                _files.AddRange(di.GetFiles());
                foreach (var diSub in di.GetDirectories())
                {
                    // Only entries carrying the Directory attribute are descended into.
                    if ((diSub.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        GetAllFiles(diSub, ref _files);
                    }
                }
            }
            catch (Exception ex)
            {
                _messenger.Send(new ProcessErrorMessage() { Error = new Exception("Error getting directory content - " + di.Name, ex) });
            }
        }
    }
}
