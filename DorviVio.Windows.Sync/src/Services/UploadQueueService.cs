/*
 * Turns ESFiles change records into sync items on the shared IFileActivityHandler queue, and
 * cancels queued items of the local-sync task type. EnqueueUploadItems resolves each record's site
 * and server path and builds a file or folder storage item. It picks a task type from the folder
 * flag, action, delta size limit and sync type, then enqueues the item. Under FSW, each item first
 * goes through PostFilteringFSWQueue, which merges it with earlier uncancelled FSW items for the
 * same path: it cancels superseded items, moves paths after renames and checks the downloads
 * database before the item is sent. Cancelled FSW items are removed from the queue once all
 * records are processed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using GalsaRio.PostSharp;
using PostSharp.Patterns.Diagnostics;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tasks;
using DorviVio.Windows.Sync.Tasks.Backup;
using DorviVio.Windows.Sync.Tasks.Local;
using DorviVio.Windows.Sync.Timers;
using static DorviVio.Windows.LocalStore.DbContextHelperExtensions;

namespace DorviVio.Windows.Sync.Services
{
    public class UploadQueueService
    {
        private IFileActivityHandler _fileActivityHandler;
        private CommonService _commonService;
        private IDbContextHelper _dbContextHelper;
        /// <summary>
        /// Read on every access, so a change to CommonService.RootPath affects later calls; used as
        /// the local root when no rootPath is passed, and always by CreateFSWItem.
        /// </summary>
        private string _rootPath => _commonService.RootPath;

        /// <summary>
        /// Fetched from the helper on each access; PostFilteringFSWQueue reads it once per item and
        /// passes that context to Delete and Rename.
        /// </summary>
        private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();

        public UploadQueueService(IFileActivityHandler fileActivityHandler, CommonService commonService, IDbContextHelper dbContextHelper)
        {
            _fileActivityHandler = fileActivityHandler;
            _dbContextHelper = dbContextHelper;
            _commonService = commonService;
        }

        /// <summary>
        /// Returns the ESFiles records of the items it cancelled; an empty list means nothing
        /// matched.
        /// </summary>
        [Log]
        public List<ESFiles> CancelAllQueuedUploadItems()
        {
            var items = new List<ESFiles>();

            // The handler stays paused for the whole selection and cancellation, and the finally
            // block guarantees Resume even if the filter or a cancel throws.
            _fileActivityHandler.Pause();

            try
            {
                _fileActivityHandler
                    .QueueItems
                    .Where(i =>
                    {
                        // Only queued sync actions whose TaskType is exactly LocalFileSyncTask and
                        // which carry an ESFile qualify; the equality test does not match a
                        // derived task type.
                        if (i.IsSyncAction && i.IsQueue)
                        {
                            var asi = i as FileActivitySyncItem;

                            if (asi != null && asi.TaskType == typeof(LocalFileSyncTask))
                            {
                                return asi.ESFile != null;
                            }
                        }

                        return false;
                    })
                    .ToList()
                    .ForEach(i =>
                    {
                        // ToList above makes the cancel loop run over a copy rather than the live
                        // queue. Each match is asked to cancel and is also marked Cancelled at
                        // once.
                        i.RequestCancel();
                        i.Status = FileActivityStatus.Cancelled;
                        items.Add((i as FileActivitySyncItem).ESFile);
                    });
            }
            finally
            {
                _fileActivityHandler.Resume();
            }

            return items;
        }


        [Log]
        public List<FileActivityItem> EnqueueUploadItems(List<ESFiles> queueItems, string rootPath, SyncType syncType = SyncType.Default)
        {
            var result = new List<FileActivityItem>();
            var config = Configuration.Instance;

            // A null rootPath falls back to _rootPath; for Backup the argument has no effect
            // because LocalPath comes from MappedFolderNewPath.
            var localRootPath = rootPath ?? _rootPath;


            if (syncType == SyncType.FSW)
            {
                this.LogI("------------------------------- FSW input item count: {0}", queueItems.Count);
                for (int i = 0; i < queueItems.Count; i++)
                {
                    // When Action is 3, the old name is also logged in parentheses.
                    this.LogI("------------------------------- FSW input item: Action - {0}; {1} {2}", (queueItems[i].Action).ToString(), queueItems[i].Name, (queueItems[i].Action == 3) ? "(" + queueItems[i].OldName + ")" : "");
                }
            }

            // Each record has its own try block, so a failure only skips that record. Failures
            // include a path with no parent separator, an action GetTaskTypeForAction rejects, or
            // a null site lookup in Delete.
            foreach (var item in queueItems)
            {
                try
                {
                    // Lookup tries the relative path first and then the record's StorageName; if
                    // neither finds a site, the record is logged and skipped.
                    var site = config.GetSiteByRelativePath(item.Name);
                    if (site == null)
                    {
                        site = config.GetSiteByName(item.StorageName);
                    }
                    if (site == null)
                    {
                        Logger.Warn("No DRIVE found for - {0}, skipping...", item.Name);
                        continue;
                    }

                    var relativePath = site.GetServerPath(item.Name, false);
                    if (syncType == SyncType.Backup)
                    {
                        var deviceId = Environment.MachineName;
                        // Backup items go under a folder named after the machine. For example, Url
                        // "X/", machine "PC1", separator "/" and name "a.txt" give "X/PC1/a.txt".
                        relativePath = $"{site.Url}{deviceId}{site.PathSeparator}{item.Name}";
                    }
                    // The computed server path is written back onto the record itself, and the
                    // same record is attached to the sync item below.
                    item.FileURL = relativePath;
                    // The parent path is everything before the last separator. If the path has
                    // none, LastIndexOf gives -1, Substring throws, and the catch below skips the
                    // record.
                    var parentRelativePath = relativePath.Substring(0, relativePath.LastIndexOf(site.PathSeparator));
                    var parentItem = DriveSyncTask.GetFolderItem(parentRelativePath, new RootItem(site));

                    StorageItem storageItem;
                    if (!item.IsFolder)
                    {
                        storageItem = new FileItem(item.FileName);
                    }
                    else
                    {
                        storageItem = new FolderItem(item.FileName);
                    }

                    storageItem.FileUrl = item.FileURL;
                    storageItem.ServerSize = item.ServerSize;
                    storageItem.Size = item.LocalSize;
                    storageItem.Parent = parentItem;
                    var storageInfo = site.ToStorageInfo();
                    // Delta needs site support plus a server or local size strictly above the
                    // limit. With a limit of 100, a local size of 101 selects delta, while 100 on
                    // both sides does not.
                    var useDelta = storageInfo.IsDeltaSyncSupported && (storageItem.ServerSize > storageInfo.DeltaSyncSizeLimit || storageItem.Size > storageInfo.DeltaSyncSizeLimit);
                    var taskType = GetTaskTypeForAction(item.IsFolder, item.FileAction, useDelta, syncType);
                    // FSW records get the FSW item subclass, which the cleanup after the loop
                    // selects by type.
                    var syncItem = syncType == SyncType.FSW ? new FileActivityFSWSyncItem(taskType, storageItem) : new FileActivitySyncItem(taskType, storageItem);
                    syncItem.ESFile = item;
                    syncItem.LocalPath = syncType == SyncType.Backup ? Path.Combine(item.MappedFolderNewPath, item.Name) : Path.Combine(localRootPath, item.Name);
                    syncItem.SyncType = syncType;
                    if (syncType == SyncType.FSW)
                    {
                        List<FileActivitySyncItem> itemsToAddFromRename = null;

                        // The filter may cancel earlier queued items and returns whether this item
                        // itself should be queued. Items it rebuilt from a rename are added even
                        // when it returns false.
                        if (PostFilteringFSWQueue(syncItem, out itemsToAddFromRename))
                        {
                            _fileActivityHandler.AddToQueue(syncItem);
                        }

                        if (itemsToAddFromRename != null && itemsToAddFromRename.Count > 0)
                        {
                            foreach (var itemToAdd in itemsToAddFromRename)
                            {
                                _fileActivityHandler.AddToQueue(itemToAdd);
                            }
                        }
                    }
                    else
                    {
                        _fileActivityHandler.AddToQueue(syncItem);
                        // Only non-FSW items are returned; FSW items reach the queue but never
                        // appear in the result.
                        result.Add(syncItem);
                    }
                }
                catch (Exception e)
                {
                    Logger.Warn(e);
                }
            }

            if (syncType == SyncType.FSW)
            {
                // Items cancelled by the filtering are dropped only after all records are
                // processed; ToList copies the matches so removal does not disturb the
                // enumeration.
                foreach (var i in _fileActivityHandler.QueueItems.Where(i => i is FileActivityFSWSyncItem && i.IsCancelled).ToList())
                {
                    _fileActivityHandler.RemoveFromQueue(i, false);
                }
                this.LogI($"-------------------------------FSW output item count: {_fileActivityHandler.FSWQueueItems.Count()}");
                foreach (var i in _fileActivityHandler.FSWQueueItems)
                {
                    this.LogI("-------------------------------FSW output item: Action - {0}; {1} {2}", (i.ESFile.FileAction).ToString(), i.ESFile.Name, (i.ESFile.Action == 3) ? "(" + i.ESFile.OldName + ")" : "");
                }
            }

            return result;
        }

        /// <summary>
        /// Throws NotImplementedException for any action other than New, Delete or Rename (and, for
        /// a file, the conflict choices' download of the server copy and upload of the local copy);
        /// backup only changes the task for New, and delta only applies to non-backup file uploads.
        /// </summary>
        private Type GetTaskTypeForAction(bool isFolder, QueueFileAction fileAction, bool useDelta, SyncType syncType)
        {
            if (isFolder)
            {
                if (fileAction == QueueFileAction.New)
                {
                    return syncType == SyncType.Backup ? typeof(UploadFolderBackupTask) : typeof(UploadFolderSyncTask);
                }
                else if (fileAction == QueueFileAction.Delete)
                {
                    return typeof(DeleteFolderSyncTask);
                }
                else if (fileAction == QueueFileAction.Rename)
                {
                    return typeof(RenameFolderSyncTask);
                }
                else
                    throw new NotImplementedException(fileAction.ToString());
            }
            else
            {
                if (fileAction == QueueFileAction.New)
                {
                    if (syncType != SyncType.Backup)
                    {
                        return !useDelta ? typeof(UploadStorageFileSyncTask) : typeof(UploadStorageFileDeltaSyncTask);
                    }
                    else
                    {
                        return typeof(UploadFileBackupTask);
                    }
                }
                else if (fileAction == QueueFileAction.Delete)
                {
                    return typeof(DeleteFileSyncTask);
                }
                else if (fileAction == QueueFileAction.Rename)
                {
                    return typeof(RenameFileSyncTask);
                }
                else if (fileAction == QueueFileAction.DOWNLOAD_CONFLICT)
                {
                    return typeof(DownloadStorageFileSyncTask);
                }
                else if (fileAction == QueueFileAction.UPLOAD_CONFLICT)
                {
                    return typeof(Tasks.Remote.ConflictFileSyncTask);
                }
                else
                    throw new NotImplementedException(fileAction.ToString());
            }
        }

        private bool PostFilteringFSWQueue(FileActivitySyncItem item, out List<FileActivitySyncItem> itemsToAddFromRename)
        { 
            var newItem = item.ESFile;
            // The numeric action maps to a WatcherChangeTypes value: Renamed, Modified (as
            // Changed) and Deleted map directly, and anything else becomes All.
            SystemWatcherItem syItem = new SystemWatcherItem
            {
                Action = newItem.Action == (int)FSFileActions.Renamed ? WatcherChangeTypes.Renamed : (newItem.Action == (int)FSFileActions.Modified ? WatcherChangeTypes.Changed : (newItem.Action == (int)FSFileActions.Deleted ? WatcherChangeTypes.Deleted : WatcherChangeTypes.All)),
                Path = newItem.Name,
                OldPath = newItem.OldName,
                Type = newItem.Type,
                EventTime = DateTime.UtcNow
            };

            // This one-element list is handed only to Rename, which may rewrite the entry's Path.
            List<SystemWatcherItem> NFQ = new List<SystemWatcherItem>();
            
            NFQ.Add(syItem);

            int action = newItem.Action;
            DownloadsDbContext dFiles = DownloadsDb;
            // FilteredQueue is the handler's current set of FSW items, which the helpers below
            // read by index.
            IReadOnlyCollection<FileActivitySyncItem> FilteredQueue = _fileActivityHandler.FSWQueueItems;
            // Actions other than Renamed, Deleted and Modified keep the default true, so the item
            // is queued unchanged; Modified also always returns true, after Change has cancelled
            // older duplicates.
            bool retVal = true;
            itemsToAddFromRename = null;
            switch (action)
            {
                case (int)FSFileActions.Renamed:
                    retVal = Rename(dFiles, FilteredQueue, item, NFQ, out itemsToAddFromRename);
                    break;

                case (int)FSFileActions.Deleted:
                    retVal = Delete(dFiles, FilteredQueue, item);
                    break;

                case (int)FSFileActions.Modified:
                    Change(FilteredQueue, item.ESFile.Name);
                    break;
            }

            return retVal;
        }

        private void Change(IReadOnlyCollection<FileActivitySyncItem> FilteredQueue, string relpath)
        {
            // Walks from the last element back to the first and cancels each uncancelled Changed
            // or Modified item on the same path, so only the new event remains. It stops at the
            // first Deleted or Renamed item on that path and leaves anything before it untouched.
            // With queue [Modified a, Deleted a, Modified a], only the third is cancelled.
            for (int i = FilteredQueue.Count() - 1; i >= 0; i--)
            {
                FileActivitySyncItem item = FilteredQueue.ElementAt(i);
                if (item.IsCancelled == false)
                {
                    ESFiles esfile = item.ESFile;
                    if (esfile.Name == relpath && (esfile.Action == (int)FSFileActions.Deleted || esfile.Action == (int)FSFileActions.Renamed))
                    {
                        break;
                    }

                    if (esfile.Name == relpath)
                    {
                        if (esfile.Action == (int)FSFileActions.Changed || esfile.Action == (int)FSFileActions.Modified)
                        {
                            item.RequestCancel();
                        }
                    }
                }
            }
        }

        private bool Delete(DownloadsDbContext dFiles, IReadOnlyCollection<FileActivitySyncItem> FilteredQueue, FileActivitySyncItem newItem)
        {
            var relpath = newItem.ESFile.Name;
            bool retVal = true;

            // Scans uncancelled items from the end of the queue backwards.
            for (int i = FilteredQueue.Count() - 1; i >= 0; i--)
            {
                FileActivitySyncItem item = FilteredQueue.ElementAt(i);
                if (item.IsCancelled == false)
                {
                    ESFiles esfile = item.ESFile;
                    // A queued rename whose new name is the deleted path is cancelled, and the
                    // delete is rewritten to the path from before that rename. For example, a
                    // rename of "d\a.txt" to "d\b.txt" followed by a delete of "d\b.txt" becomes a
                    // delete of "d\a.txt", returned as queued without the database check below.
                    if (esfile.Name == relpath && esfile.Action == (int)FSFileActions.Renamed)
                    {
                        item.RequestCancel();
                        // If no site matches the rename's path, this lookup yields null and the
                        // property access throws, so EnqueueUploadItems skips the record.
                        var Sep = Configuration.Instance.GetSiteByRelativePath(item.ESFile.Name).PathSeparator;
                        var prevNewname = item.ESFile.OldName.Substring(item.ESFile.OldName.LastIndexOf(Sep) + Sep.Length);
                        // Name and FileURL keep everything before the last occurrence of the
                        // current FileName and get the old last segment appended.
                        newItem.ESFile.Name = newItem.ESFile.Name.Substring(0, newItem.ESFile.Name.LastIndexOf(newItem.ESFile.FileName)) + prevNewname;
                        newItem.ESFile.FileURL = newItem.ESFile.FileURL.Substring(0, newItem.ESFile.FileURL.LastIndexOf(newItem.ESFile.FileName)) + prevNewname;
                        newItem.ESFile.FileName = prevNewname;
                        newItem.StorageItem.Title = prevNewname;
                        return retVal;
                    }

                    if (esfile.Name == relpath)
                    {
                        // An earlier change, modify or delete of the same path is cancelled,
                        // together with any uncancelled item from there to the end whose name lies
                        // under the path plus a backslash. The outer scan continues, so every such
                        // earlier event is cancelled.
                        if (esfile.Action == (int)FSFileActions.Changed || esfile.Action == (int)FSFileActions.Modified || esfile.Action == (int)FSFileActions.Deleted)
                        {
                            item.RequestCancel();
                            for (int j = FilteredQueue.Count() - 1; j >= i; j--)
                            {
                                if (FilteredQueue.ElementAt(j).IsCancelled == false)
                                    if (FilteredQueue.ElementAt(j).ESFile.Name.StartsWith(relpath + "\\"))
                                    {
                                        FilteredQueue.ElementAt(j).RequestCancel();
                                    }
                            }
                        }
                    }
                }
            }

            // The delete is kept if the downloads database knows the path. Failing that, it is
            // kept if the queue holds a rename whose new name is a parent folder, such as a rename
            // to "p" for a delete of "p\q.txt". This query does not check IsCancelled.
            retVal = dFiles.ExistsFile(relpath);

            if (retVal == false)
            {
                var flst = FilteredQueue
                .Where(i => (i).ESFile.Action == (int)FSFileActions.Renamed && relpath.StartsWith((i).ESFile.Name + "\\"));
                int skipnum = flst.Count();
                retVal = skipnum > 0;
            }
            return retVal;
        }

        private bool Rename(DownloadsDbContext dFiles, IReadOnlyCollection<FileActivitySyncItem> FilteredQueue, FileActivitySyncItem newItem, List<SystemWatcherItem> NFQ, out List<FileActivitySyncItem> itemsToAdd)
        {
            var relpath = newItem.ESFile.Name;
            var oldrelpath = newItem.ESFile.OldName;
            // Replacement items are collected here, and the caller enqueues them whatever this
            // method returns. Each is inserted at the front, so later insertions come before
            // earlier ones.
            itemsToAdd = new List<FileActivitySyncItem>();

            bool retVal = true;
            // Holds one past the index of the latest uncancelled Deleted or Renamed item on the
            // old path, or 0 when none exists; the second scan only looks at items after that
            // point.
            int itemNumNewBeginning = 0;
            bool IsNewExist = false;
            bool IsOldToNew = false;

            for (int i = FilteredQueue.Count() - 1; i >= 0; i--)
            {
                FileActivitySyncItem item = FilteredQueue.ElementAt(i);
                if (item.IsCancelled == false)
                {
                    ESFiles esfile = item.ESFile;
                    if (esfile.Name == oldrelpath && esfile.Action == (int)FSFileActions.Deleted)
                    {
                        // If a delete of the old path is followed by a rename to a name equal to
                        // it ignoring case, the delete is cancelled and the scan stops with no
                        // flag set.
                        if (oldrelpath.Equals(relpath, StringComparison.InvariantCultureIgnoreCase))
                        {
                            FilteredQueue.ElementAt(i).RequestCancel();
                            break;
                        }
                        if (itemNumNewBeginning == 0)
                        {
                            itemNumNewBeginning = i + 1;
                        }
                        // Marks that the old path was deleted in the queue; this prevents the
                        // database check alone from sending the rename.
                        IsNewExist = true;
                        break;
                    }
                    else
                    {
                        if (esfile.Name == oldrelpath && esfile.Action == (int)FSFileActions.Renamed)
                        {
                            if (itemNumNewBeginning == 0)
                            {
                                itemNumNewBeginning = i + 1;
                            }
                            // Marks a chained rename: an item was renamed to the old path and is
                            // now renamed again.
                            IsOldToNew = true;
                            break;
                        }
                    }
                }
            }

            var itemNumOldBeginning = -1;
            // Second backward scan, limited to items after that boundary.
            for (int i = FilteredQueue.Count() - 1; i >= itemNumNewBeginning; i--)
            {
                FileActivitySyncItem item = FilteredQueue.ElementAt(i);
                if (item.IsCancelled == false)
                {
                    ESFiles esfile = item.ESFile;
                    if (esfile.Name == oldrelpath)
                    {
                        // Of several Changed or Modified items on the old path, only the lowest
                        // index survives. Each earlier one found causes the previously recorded
                        // one to be cancelled.
                        if (esfile.Action == (int)FSFileActions.Changed || esfile.Action == (int)FSFileActions.Modified)
                        {
                            if (itemNumOldBeginning != -1)
                            {
                                FilteredQueue.ElementAt(itemNumOldBeginning).RequestCancel();
                            }
                            itemNumOldBeginning = i; // update original non-canceled event.
                            continue;
                        }
                    }

                    // Items inside the renamed folder move under the new path: with old "a" and
                    // new "b", "a\f.txt" becomes "b\f.txt", and a nested rename's OldName moves
                    // too. The ESFiles object changes in place, and the original item is cancelled
                    // and replaced by a new FSW item. Inserting at 0 during the backward scan
                    // keeps the original order.
                    if (esfile.Name.StartsWith(oldrelpath + "\\"))
                    {
                        esfile.Name = relpath + esfile.Name.Substring(oldrelpath.Length);

                        esfile.FileName = Path.GetFileName(esfile.Name);

                        if (esfile.Action == (int)FSFileActions.Renamed && esfile.OldName.StartsWith(oldrelpath + "\\"))
                        {
                            esfile.OldName = relpath + esfile.OldName.Substring(oldrelpath.Length);
                        }

                        item.RequestCancel();
                        itemsToAdd.Insert(0, CreateFSWItem(item.TaskType, item.StorageItem, esfile));
                    }
                }
            }
            // The rename is sent if the database knows the old path and no queued delete of it was
            // found. Otherwise it goes only for a chained rename or when a rename's new name is a
            // parent folder of the old path; that query ignores IsCancelled.
            var fileExists = dFiles.ExistsFile(oldrelpath);
            retVal = !IsNewExist && fileExists;
            if (retVal == false)
            {
                var flst = FilteredQueue
                .Where(i => (i).ESFile.Action == (int)FSFileActions.Renamed && oldrelpath.StartsWith((i).ESFile.Name + "\\"));
                int skipnum = flst.Count();
                retVal = IsOldToNew || skipnum > 0;
            }

            // The surviving change event on the old path is always cancelled, and a rename that
            // would be sent now also requires the old path to exist in the database.
            if (itemNumOldBeginning != -1)
            {
                var relItem = FilteredQueue.ElementAt(itemNumOldBeginning);
                var esfile = relItem.ESFile;

                if (retVal == true)
                {
                    retVal = fileExists;
                }

                relItem.RequestCancel();

                // Unless the rename is sent and the changed item is a folder, the change event is
                // retargeted to the new path and re-queued. It keeps its own task type but uses
                // the rename's storage item. Its type is set from whether _rootPath concatenated
                // with the new path is now a directory, and its error state is reset.
                if (retVal == false || esfile.IsFolder == false)
                {
                    var oldName = esfile.FileName;
                    esfile.Name = relpath;
                    esfile.FileName = Path.GetFileName(esfile.Name);
                    // FileURL keeps the part before the last occurrence of the old file name and
                    // ends with the new one.
                    esfile.FileURL = esfile.FileURL.Substring(0, esfile.FileURL.LastIndexOf(oldName)) + esfile.FileName;
                    esfile.Type = Directory.Exists(_rootPath + relpath) ? (int)EsFileType.Folder : (int)EsFileType.File;
                    esfile.Error = false;
                    esfile.ErrorAttempts = 0;
                    itemsToAdd.Insert(0, CreateFSWItem(relItem.TaskType, newItem.StorageItem, esfile));
                }
            }

            // For a chained rename, the earlier rename is cancelled and its record retargeted to
            // the new path while keeping its OldName. A single rename from the first name to the
            // last then goes through itemsToAdd, so "x" to "y" then "y" to "z" becomes "x" to "z".
            // Returning false stops the caller queuing newItem twice.
            if (IsOldToNew)
            {
                var itemnum = itemNumNewBeginning - 1;
                var renItem = FilteredQueue.ElementAt(itemnum);
                var esfile = renItem.ESFile;
                renItem.RequestCancel();
                var foldname = esfile.FileName;
                esfile.Name = relpath;
                esfile.FileName = Path.GetFileName(relpath);
                esfile.FileURL = esfile.FileURL.Substring(0, esfile.FileURL.LastIndexOf(foldname)) + esfile.FileName;
                newItem.ESFile = esfile;
                itemsToAdd.Insert(0, newItem);
                retVal = false;
            }
            // Applies only to a rename being sent. If the new path under the home-folder DorviVio
            // directory is a directory with the reparse-point attribute, NFQ entries under the old
            // local path are pointed at it. File-system exceptions here are logged and do not
            // change the result.
            if (retVal == true)
            {
                var folderpath = string.Empty;
                folderpath = Common.Constants.GetDorviVioFolderForHome(Configuration.Instance.UserSettings.HomeFolder);
                folderpath = folderpath + "\\";
                try
                {
                    var newLocalName = folderpath + relpath;
                    if (Directory.Exists(newLocalName))
                    {
                        if ((File.GetAttributes(newLocalName) & FileAttributes.ReparsePoint) != 0)
                        {
                            foreach (var item in NFQ)
                            {
                                if (item.Path.StartsWith(folderpath + oldrelpath + "\\"))
                                {
                                    item.Path = item.Path.Replace(folderpath + oldrelpath, newLocalName);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }

            }
            return retVal;
        }

        private FileActivitySyncItem CreateFSWItem(Type taskType, StorageItem storageItem, ESFiles esfile)
        {
            var fswItem = new FileActivityFSWSyncItem(taskType, storageItem);
            fswItem.ESFile = esfile;
            // LocalPath always uses _rootPath, never a rootPath passed to EnqueueUploadItems.
            fswItem.LocalPath = Path.Combine(_rootPath, esfile.Name);
            fswItem.SyncType = SyncType.FSW;
            return fswItem;
        }
    }
}
