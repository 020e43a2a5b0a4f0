using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DorviVio.Desktop.UI.Support.Entity;
using DorviVio.Desktop.UI.Support.Message;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Tasks.Remote;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using Action = System.Action;

namespace DorviVio.Windows.Sync.Tasks
{
    /// <summary>
    /// Runs as a queued file activity task for one folder item. Every child it creates is attached
    /// to Item, so the folder's completion can be tracked. Each sub-folder is queued as a further
    /// FolderSyncTask that carries a list of folder URLs.
    /// </summary>
    public class FolderSyncTask : FileActivitySyncTask
    {
        /// <summary>
        /// Pattern that CheckLocalcopyCritical fills with the escaped user name. A name matches
        /// when it ends in an underscore, the user name and optionally exactly two digits, such as
        /// "_user" or "_user03".
        /// </summary>
        public static readonly string LOCALCOPY_REGEX_TMPL = "_{0}(\\d{2})?$";
        /// <summary>
        /// Limit for the two-digit local copy number; a suffix of 5 or more makes
        /// CheckLocalcopyCritical return true.
        /// </summary>
        public static readonly int    LOCALCOPY_MAX        = 5;

        /// <summary>
        /// Injected messenger for the folder start and end messages, the overlay messages and the
        /// trace result messages. The per-file can-sync query goes through Messenger.Default
        /// instead.
        /// </summary>
        protected  GalaSoft.MvvmLight.Messaging.IMessenger       _messenger;
        /// <summary>
        /// Chooses how sync points are read. With IsVersion_7_2_2, the full-sync decision rests on
        /// a stored event id and events are deduplicated by id. Otherwise it rests on the stored
        /// sync time.
        /// </summary>
        protected  IApiVersionProvider                  _apiVersionProvider;
        /// <summary>
        /// Sync time to store for the folder. GetFilesFromServer sets it, to UtcNow for a full sync
        /// and otherwise to the stored time. FilterServerQueue then raises it to the newest
        /// accepted server time when the event API is not used.
        /// </summary>
        protected  DateTime                             _lastSyncTime = DateTime.MinValue;
        protected  SyncCommonService                    _syncCommonService;
        /// <summary>
        /// Seconds added to the time elapsed since the last sync when asking for changes in the
        /// last X seconds, so the new window overlaps the previous one.
        /// </summary>
        protected  int                                  _lastXSecondsDeviation;
        /// <summary>
        /// Event id to store for the folder, where 0 means none. GetFilesFromServer sets it,
        /// GetFiles replaces it with the server's reported last event id, and FilterServerQueue
        /// raises it to the highest processed event id.
        /// </summary>
        protected  int                                  _lastEventId;
        /// <summary>
        /// Event id the server was asked to send changes after; 0 when none was sent.
        /// </summary>
        private    int                                  _sinceEventId;
        /// <summary>
        /// True when the server listing counts as complete. In that case local database rows the
        /// server did not report become deletions, and events already seen are not skipped.
        /// </summary>
        protected  bool                                 _isFullSync;
        /// <summary>
        /// Set once in the constructor. When true, no file tasks are queued and a trace tree is
        /// sent instead, and GetFilesFromServer always treats the pass as a full sync.
        /// </summary>
        private    bool                                 _isSyncTraceMode = false;

        /// <summary>
        /// Reads the deviation setting only once, at construction, so a later change to the setting
        /// does not affect a task that already exists.
        /// </summary>
        public FolderSyncTask(FileActivitySyncItem item, CommonService commonService,
            IDriveFilesApi driveFilesApi,
            IFileActivityHandler fileActivityHandler,
            IDbContextHelper dbContextHelper,
            SyncCommonService                   syncCommonService,
            IApplicationSettings                applicationSettings,
            GalaSoft.MvvmLight.Messaging.IMessenger  messenger,
            IApiVersionProvider                 apiVersionProvider)
            : base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper)
        {
            _messenger             = messenger;
            _syncCommonService     = syncCommonService;
            _lastXSecondsDeviation = applicationSettings.LastXSecondsDeviation;
            _apiVersionProvider    = apiVersionProvider;
            _isSyncTraceMode       = Item.Parameters is FolderSyncTraceParameters;
        }

        /// <summary>
        /// Runs one pass over the folder. It announces the start, fetches and filters the change
        /// list, and creates child items for files and for newly found sub-folders. It then hooks
        /// the completion handlers and queues all children. It returns early, with nothing queued,
        /// when the change list is null, which happens on cancellation and on the server errors
        /// that GetFilesFromServer absorbs.
        /// </summary>
        protected override void Process()
        {
            // Without a sync item the method returns before the try block, so no overlay message
            // is sent either.
            if (SyncItem == null)
                return;

            FolderItem currentFolderItem = SyncItem.StorageItem as FolderItem;

            try
            {
                // Matches the End message from Item_Finished. That handler is only hooked at the
                // end of a pass that reached the queuing step.
                _messenger.Send(new FolderSyncingMessage(currentFolderItem, SyncingStatus.Start));

                // Copy of the folder list this item was created with. GetFilesFromServer appends
                // newly found folders to this copy, and the count taken next marks where those
                // additions start.
                List<string> foldersToProcess = new List<string>(SyncItem.FoldersToProcess);
                int folderToProcessCount = foldersToProcess.Count;

                List<ESFiles> currentPathQueue = GetFilesForCurrentPath(currentFolderItem, foldersToProcess);

                // A null list means no listing was obtained. Nothing is queued, and neither
                // completion handler is hooked.
                if (currentPathQueue == null)
                    return;

                // Root of the trace tree; it is only filled and sent in trace mode.
                var traceFolderData = new FolderDataEntity
                {
                    Name     = currentFolderItem.Title,
                    Url      = currentFolderItem.FullPathWithTitle,
                    Location = currentFolderItem.Location
                };

                // Children are collected here and queued only after the completion handler is
                // hooked.
                var itemsForQueue = new List<FileActivityItem>();
                foreach (var serverQueueItem in currentPathQueue)
                {
                    // Name holds a path relative to RootPath, so combining the two gives the
                    // item's local path.
                    var currentPath = System.IO.Path.Combine(RootPath, serverQueueItem.Name);

                    // Items whose local path is hidden are never queued.
                    if (FSUtil.isFileHidden(currentPath))
                        continue;

                    // Action 10 is the value FilterServerRenamed sets with Move, and Action 3 gets
                    // the same treatment. For both, the sync rule is checked under the old name,
                    // since the local item is still there.
                    string fileName = serverQueueItem.Action == 3 ||
                                      serverQueueItem.Action == 10
                                          ? serverQueueItem.OldName
                                          : serverQueueItem.Name;
                    // Checks the item's sync rule a second time, after FilterServerQueue; items
                    // whose rule is not synced are dropped.
                    if (!CheckFileIsInSync(fileName))
                        continue;

                    // The server's IsFolder flag, not the local disk, decides between a file item
                    // and a folder item.
                    StorageItem storageItem;
                    if (!serverQueueItem.IsFolder)
                        storageItem = new FileItem(serverQueueItem.FileName);
                    else
                        storageItem = new FolderItem(serverQueueItem.FileName);

                    storageItem.FileUrl      = serverQueueItem.FileURL;
                    storageItem.ServerSize   = serverQueueItem.ServerSize;
                    storageItem.Size         = serverQueueItem.LocalSize;
                    // Server times arrive as Unix timestamps in seconds.
                    storageItem.Created      = DateTimeUtil.DateTimeFromUnixTimestamp(serverQueueItem.ServerCreationTime);
                    storageItem.Modified     = DateTimeUtil.DateTimeFromUnixTimestamp(serverQueueItem.ServerLMT);
                    // Parent is set before the item's Root is read on the next line.
                    storageItem.Parent       = currentFolderItem;

                    // A null storage turns off delta transfer for this item.
                    var storage          = storageItem.Root?.StorageInfo;
                    // Delta transfer needs all three: a local file to diff against, storage
                    // support, and either size above the limit. For example, with a 10 MB limit a
                    // 50 MB server size gives a delta task. Server and local sizes of 5 MB each
                    // give a full transfer.
                    bool useDeltaForFile = File.Exists(currentPath) && storage != null &&
                                           storage.IsDeltaSyncSupported &&
                                           (storageItem.ServerSize > storage.DeltaSyncSizeLimit ||
                                            storageItem.Size > storage.DeltaSyncSizeLimit);

                    if (!_isSyncTraceMode)
                    {
                        // The task type comes from the action FilterServerQueue chose. The ES
                        // record and the local path travel with the item to the child task.
                        var newItem = new FileActivitySyncItem(GetTaskTypeForAction(serverQueueItem.IsFolder, serverQueueItem.FileAction, useDeltaForFile), storageItem)
                        {
                            ESFile = serverQueueItem,
                            LocalPath = currentPath
                        };

                        // IsCanSync starts as true, so with no recipient the file syncs. Any
                        // recipient on the global messenger can veto the file by setting IsCanSync
                        // to false before Send returns.
                        var message = new CheckCanSyncFileMessage(storageItem.RelativePath) { IsCanSync = true };
                        Messenger.Default.Send(message);
                        Logger.Info("File '{0}' IsCanSync: {1}", storageItem.RelativePath, message.IsCanSync);

                        // Vetoed items are neither attached nor queued, so they do not hold up the
                        // folder's completion.
                        if (message.IsCanSync)
                        {
                            Item.AddChildItem(newItem);
                            itemsForQueue.Add(newItem);
                        }
                    }
                    else
                    {
                        // add items to trace folder
                        if (serverQueueItem.IsFolder)
                            continue;
                        // Folders are skipped here because sub-folders enter the trace tree
                        // through the folder loop below.
                        var traceFileData = new FileDataEntity
                        {
                            Name     = serverQueueItem.FileName,
                            Url      = storageItem.FullPathWithTitle,
                            Location = storageItem.Location,
                            Parent   = traceFolderData
                        };
                        traceFolderData.Add(traceFileData);
                    }
                }

                // Only the folders appended during this pass become child folder tasks; the
                // entries inherited from the item are not queued again here.
                var foldersAddedToRoute = foldersToProcess.Skip(folderToProcessCount);
                foreach (var folderURL in foldersAddedToRoute)
                {
                    // remove parent folder relative path
                    var fullPathRelative = folderURL.Substring(((FolderItem) currentFolderItem).FileUrl.Length + 1);
                    FolderItem folderItem = new FolderItem(fullPathRelative)
                    {
                        FileUrl          = folderURL,
                        Parent           = currentFolderItem
                    };

                    // Each folder found gets its own FolderSyncTask, which repeats this whole
                    // process for that folder.
                    var folderQueueItem = new FileActivitySyncItem(typeof(FolderSyncTask), folderItem);

                    // traceMode
                    if (_isSyncTraceMode)
                    {
                        // Passing the trace parameters on keeps the child task in trace mode,
                        // because the constructor checks their type.
                        folderQueueItem.Parameters = Item.Parameters;
                        var folderTraceItem = new FolderDataEntity
                        {
                            Name     = fullPathRelative,
                            Url      = folderItem.FullPathWithTitle,
                            Location = folderItem.Location,
                            Parent   = traceFolderData
                        };
                        traceFolderData.Add(folderTraceItem);
                    }

                    // The child inherits the list this item started with, not the additions made
                    // during this pass.
                    folderQueueItem.FoldersToProcess.AddRange(SyncItem.FoldersToProcess);
                    Item.AddChildItem(folderQueueItem);
                    itemsForQueue.Add(folderQueueItem);
                }

                // The trace result carries the drive id and the tree of this folder's files and
                // direct sub-folders.
                if (_isSyncTraceMode)
                {
                    // send trace folder to target window
                    _messenger.Send(new DriveSyncTraceResultMessage(currentFolderItem.Root.StorageInfo.GetDriveId(), traceFolderData));
                }

                // With children, the sync point is written once they all finish. Without children,
                // the handler runs at once, so an empty change list still records the new sync
                // time and event id.
                if (Item.HasChildItems)
                    Item.AllChildItemsFinished += Item_AllChildItemsFinished;
                else
                    Item_AllChildItemsFinished(Item);

                // Children are queued only after the handler is attached, so a child that finishes
                // quickly cannot complete before the folder is listening.
                itemsForQueue.ForEach(i => FileActivityHandler.AddToQueue(i));

                Logger.Debug("Queued Result:\n - " + string.Join("\n - ", itemsForQueue.ConvertAll<string>(i => i.GetType().Name + ": " + i.ToString())));

                // The folder's own IsJustAddedToSync flag is cleared once a pass has been queued.
                var so = DownloadsDb.FindOneSyncOptionsByUrl(currentFolderItem.FileUrl);
                if (so != null)
                {
                    DownloadsDb.UpdateSyncOptions(so, s => { s.IsJustAddedToSync = false; });
                }

                // Hooked last, so the End status message is only sent for passes that got this
                // far.
                Item.Finished += Item_Finished;
            }
            finally
            {
                // Runs even when an exception leaves the pass, so the folder's overlay is
                // refreshed after both success and failure.
                if (currentFolderItem != null)
                    _messenger.Send(new UpdateOverlayMessage(currentFolderItem));
            }
        }

        /// <summary>
        /// Unsubscribing first means each hook produces at most one End message.
        /// </summary>
        private void Item_Finished(FileActivityItem item)
        {
            item.Finished -= Item_Finished;
            _messenger.Send(new FolderSyncingMessage(item.StorageItem as FolderItem, SyncingStatus.End));
        }

        /// <summary>
        /// Writes the folder's new sync time and event id only when every child finished and none
        /// is broken. Otherwise the stored values stay, and the next pass asks the server again
        /// from the same point. The child list is cleared in both cases.
        /// </summary>
        private void Item_AllChildItemsFinished(FileActivityItem item)
        {
            // Unhooked before anything else, so a repeat of the event cannot update the stored
            // state twice.
            Item.AllChildItemsFinished -= Item_AllChildItemsFinished;
            FolderItem currentFolder = SyncItem.StorageItem as FolderItem;
            if (currentFolder != null)
            {
                bool allFinished = Item.IsAllChildItemsFinished();
                bool anyBroken = Item.IsAnyChildBroken();

                if (allFinished && !anyBroken)
                {
                    // The root's storage settings give the storage URL, which
                    // UpdateFolderLastSyncTime uses to choose the settings key.
                    UpdateFolderLastSyncTime(currentFolder.FileUrl, currentFolder.Root.StorageInfo.ToStorageConfig());
                }
            }

            Item.ClearChildItems();
        }

        /// <summary>
        /// Maps a filtered action to the task type that carries it out. For folders,
        /// RenameMappedFolder, Move and Delete have their own tasks, and every other action,
        /// NoAction included, falls back to CreateFolderSyncTask. For files, Changed means a
        /// download and Add means an upload, each with a delta variant when useDelta is set.
        /// CreateFolder and any unlisted file action, NoAction included, throw
        /// NotImplementedException.
        /// </summary>
        private Type GetTaskTypeForAction(bool isFolder, QueueFileAction fileAction, bool useDelta)
        {
            if (isFolder)
            {
                if (fileAction == QueueFileAction.RenameMappedFolder)
                    return typeof(RenameMappedFolderSyncTask);
                if (fileAction == QueueFileAction.Move)
                    return typeof(RenameFolderSyncTask);
                if (fileAction == QueueFileAction.Delete)
                    return typeof(DeleteFolderSyncTask);
                return typeof(CreateFolderSyncTask);
            }
            else
            {
                if (fileAction == QueueFileAction.Move)
                    return typeof(RenameFileSyncTask);
                if (fileAction == QueueFileAction.Delete)
                    return typeof(DeleteFileSyncTask);
                if (fileAction == QueueFileAction.Changed)
                    return useDelta ? typeof(DownloadStorageFileDeltaSyncTask) : typeof(DownloadStorageFileSyncTask);
                if (fileAction == QueueFileAction.Add)
                    return useDelta ? typeof(UploadStorageFileDeltaSyncTask) : typeof(UploadStorageFileSyncTask);
                if (fileAction == QueueFileAction.FileConflict)
                    return typeof(ConflictFileSyncTask);
                if (fileAction == QueueFileAction.CreateFolder)
                    throw new NotImplementedException(fileAction.ToString());
                if (fileAction == QueueFileAction.CheckedOutChange)
                    return typeof(CheckedOutChangeSyncTask);
            }

            throw new NotImplementedException(fileAction.ToString());
        }

        /// <summary>
        /// Fetches the folder's change list and turns it into ES records. In trace mode every
        /// synced item becomes a NoAction record carrying its local timestamp and size, which gives
        /// a snapshot rather than a change set. Otherwise FilterServerQueue decides an action for
        /// each item. Returns null when the server list is null.
        /// </summary>
        private List<ESFiles> GetFilesForCurrentPath(FolderItem folderItem, List<string> foldersToProcess)
        {
            // Receives the recursion flag from GetFilesFromServer. When the flag is false,
            // FilterServerQueue keeps only database rows for direct children.
            bool includeSubfolders = false;
            List<ESFiles> items = null;
            StorageInfo currentStorage = folderItem.Root.StorageInfo;
            var list = GetFilesFromServer(folderItem, foldersToProcess, out includeSubfolders);
            Logger.Debug("GetFiles Result:\n - " + (list != null
                                           ? string.Join("\n - ", list?.ToList().ConvertAll<string>(f => "Name: " + f.ServerPath + " ; Action: " + (f.WasDeleted ? "Deleted" :  f.WasRenamed ? "Renamed" : "New") + (f.WasRenamed ? "OldName: " + f.OldServerPath : "")))
                                           : "<null>"));

            if (list != null)
            {
                if (_isSyncTraceMode)
                {
                    // The configuration maps each server URL to a local path relative to RootPath.
                    var config = SettingsBase<Configuration>.Instance;
                    items = new List<ESFiles>();
                    list.ForEach(file =>
                    {
                        string relPath = config.GetSiteByUrl(file.ServerPath).GetLocalRelativePath(file.ServerPath);
                        var fullPath   = System.IO.Path.Combine(RootPath, relPath);

                        // NoAction records are enough here, because in trace mode Process only
                        // reads names, URLs and sizes and creates no task from them.
                        var esFile = new ESFiles
                        {
                            Action              = 0,
                            FileAction          = QueueFileAction.NoAction,
                            EventSource         = 200,
                            Name                = relPath,
                            FileName            = file.FileName,
                            FileURL             = file.ServerPath,
                            IsFolder            = file.IsFolder,
                            ServerCreationTime  = file.ServerCreationTime,
                            ServerLMT           = file.ServerTime,
                            ServerSize          = file.ServerSize,
                            CheckedOutBy        = file.CheckOutBy,
                            CheckedOutLock      = file.CheckedOutLock,
                            Owner               = file.Owner,
                        };

                        // Returning from the lambda skips only this item, so items outside sync
                        // are left out of the trace.
                        if (!DownloadsDb.FindOneSyncOptionsIsSyncedByUrl(file.ServerPath, false).IsSynced)
                            return;

                        // set local file timestamps and size if exists
                        if (file.IsFolder && Directory.Exists(fullPath))
                        {
                            var localFolder = Directory.GetLastWriteTime(fullPath);
                            esFile.LocalLMT = localFolder;
                            esFile.LocalSize = 0;
                        }
                        else if (File.Exists(fullPath))
                        {
                            var localFile = new FileInfo(fullPath);
                            esFile.LocalLMT  = localFile.LastWriteTime;
                            esFile.LocalSize = localFile.Length;
                        }

                        items.Add(esFile);
                    });
                }
                else
                {
                    // Outside trace mode, each server item is classified against the disk and the
                    // database.
                    items = FilterServerQueue(list, folderItem.FileUrl, currentStorage, includeSubfolders);
                }

                Logger.Debug("Filtered Result:\n - " + string.Join("\n - ", (items).ToList().ConvertAll<string>(
                                               f => $"Name: {f.Name} ; Action: {f.FileAction}" +
                                                         (f.FileAction == QueueFileAction.Move
                                                              ? "OldName: " + f.OldName
                                                              : ""))));
            }

            return items;
        }

        /// <summary>
        /// Reads the folder's stored sync point, asks the server for changes since then, and
        /// extends foldersToProcess with the sub-folders to walk. A failure records a restriction
        /// on the folder, so its sync point is kept for the next attempt. Two server error codes
        /// are absorbed; every other failure is rethrown. The method also stores sync rules for
        /// newly seen items. Returns null when no listing was obtained.
        /// </summary>
        private List<ESFileInfo> GetFilesFromServer(FolderItem folderItem, List<string> foldersToProcess, out bool isRecursive)
        {
            var dFiles = DownloadsDb;
            var currentStorage = folderItem.Root.StorageInfo;
            List<ESFileInfo> allItems = null;
            isRecursive = false;

            // Cancellation is raised as SyncAbortException before any database or server work.
            if (CancellationToken.IsCancellationRequested)
                throw new SyncAbortException();

            string currentFolder = folderItem.FileUrl;
            List<ESFileInfo> serverQueue = null;
            try
            {
                // check already exists restrictions
                ESFiles eFolder = dFiles.FindOneFileByUrl(currentFolder);
                // Clears any error stored on the folder's own record at the start of each attempt.
                // A failure to save is only logged, so it cannot stop the sync.
                if (eFolder != null)
                {
                    try
                    {
                        eFolder.Error = false;
                        eFolder.ErrorMessage = null;
                        dFiles.SaveChanges();
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }
                }
                // A restriction row exists when an earlier attempt on this folder failed. Its
                // stored time and event id then take precedence over the folder settings.
                bool restrictionExists = dFiles.RestrictedFolderExists(currentFolder);
                // last sync_time from restrictedFolder
                DateTime restricteFolderLastSyncTime = DateTime.MinValue;
                int? restrictedFolderLastEventId = null;
                if (restrictionExists)
                {
                    restricteFolderLastSyncTime = dFiles.RestrictedFolderLastSyncTime(currentFolder);
                    // A restriction with no stored time gets a fixed early UTC date instead of
                    // MinValue. The older API then makes an incremental request with a long window
                    // rather than a full sync.
                    if (restricteFolderLastSyncTime == DateTime.MinValue)
                    {
                        restricteFolderLastSyncTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    }

                    restrictedFolderLastEventId = dFiles.RestrictedFolderLastEventId(currentFolder);
                }

                Logger.Debug("RestrictedFolderExists: {0}", restricteFolderLastSyncTime);

                // get sync_time from folderSettings
                FolderSettings fSettings = dFiles.FindOneFolderSettingsByUrl(currentFolder);
                // Used when no settings exist for this URL and the URL is the storage root written
                // without its trailing separator. The settings stored under the storage URL are
                // read instead, which is also the key UpdateFolderLastSyncTime uses for such short
                // URLs.
                if (fSettings == null && currentStorage.Url.Equals(currentFolder + currentStorage.PathSeparator))
                {
                    fSettings = dFiles.FindOneFolderSettingsByUrl(currentStorage.Url);
                }


                Logger.Debug("FolderSettings: {0}", fSettings == null ? "<NULL>" : fSettings.LastSyncTime + " / " + fSettings.LastEventId);

                // if restricted - get sync_time from restrictedFolder, else from folderSettings
                DateTime lastSiteSync = restrictionExists
                    ? restricteFolderLastSyncTime
                    : fSettings?.LastSyncTime ?? DateTime.MinValue;
                // The time and the event id come from the same source: the restriction row when
                // one exists, otherwise the folder settings. Without settings, the time is
                // MinValue and the id is null.
                int? lastEventId = restrictionExists
                    ? restrictedFolderLastEventId
                    : fSettings?.LastEventId;

                // A stored event id of 0 is treated as no id, so under the event API it forces a
                // full sync.
                if (lastEventId.HasValue && lastEventId.Value == 0)
                    lastEventId = null;

                // The pass is a full sync under the event API when no event id is known, under the
                // older API when no sync time is known, and always in trace mode. For example, a
                // folder synced before by time but never by event id gets a full listing once the
                // event API is in use.
                _isFullSync = ((_apiVersionProvider.IsVersion_7_2_2() ? !lastEventId.HasValue : lastSiteSync == DateTime.MinValue)
                              ) || _isSyncTraceMode;


                // For a full sync, the start time of this pass becomes the time to store, so the
                // next pass requests changes from that moment on. An incremental pass keeps the
                // old time until FilterServerQueue raises it.
                _lastSyncTime  = _isFullSync ? DateTime.UtcNow : lastSiteSync;
                // A full sync starts from event id 0, so a new id has to come from GetFiles or
                // from the filter.
                _lastEventId   = _isFullSync || !lastEventId.HasValue ? 0 : lastEventId.Value;

                string fullRelPath = folderItem.RelativePath;
#region RemoveOldQueue
                // FilterServerQueue skips deletes and renames whose event is already recorded. A
                // full sync drops all recorded events for this folder; an incremental pass calls
                // RemoveOldServerEvents with the stored sync time instead.
                if (_isFullSync)
                {
                    dFiles.RemoveServerEvents(fullRelPath);
                }
                else
                {
                    dFiles.RemoveOldServerEvents(fullRelPath, lastSiteSync);
                }
#endregion

                isRecursive = false;
                try
                {
                    // The last argument is the stored event id, or null to request the full list.
                    // returnLastEventId asks for a last event id only when none is stored.
                    serverQueue = GetFiles(currentStorage.Name, currentFolder, isRecursive, lastSiteSync,
                                           _lastXSecondsDeviation, !lastEventId.HasValue, lastEventId);
                }
                catch (Exception ex)
                {
                    serverQueue = null;

                    // GetFiles rethrows server errors either directly or wrapped as the inner
                    // exception of the AggregateException its Handle call raises, so both places
                    // are checked.
                    var se = ex as SoapHandlerException ??
                             ex.InnerException as SoapHandlerException;

                    // On error code -874, the stored event id is dropped and the request is
                    // repeated as a full sync. Errors from the retry go to the outer catch.
                    if (se?.ErrorCode == -874)
                    {
                        _isFullSync = true;
                        lastEventId = null;
                        serverQueue = GetFiles(currentStorage.Name, currentFolder, isRecursive, lastSiteSync,
                                           _lastXSecondsDeviation, !lastEventId.HasValue, lastEventId);
                    }
                    else
                    {
                        // Any other failure, including one without a server error code, is
                        // rethrown with the server exception as inner exception, so the outer
                        // catch can still read the code. Error code -10004 is not rethrown; the
                        // queue stays null and the restriction is still removed below.
                        if (se == null || se.ErrorCode != -10004)
                            throw new Exception(ex.Message, se);

                        if (se?.ErrorCode == -115)
                        {
                            SoapManager.Instance.IsForceLogoutFromOtherDevices = true;
                            serverQueue = GetFiles(currentStorage.Name, currentFolder, isRecursive, lastSiteSync,
                                               _lastXSecondsDeviation, !lastEventId.HasValue, lastEventId);
                        }
                    }
                }

                if (serverQueue == null & isRecursive)
                {
                    isRecursive = false;
                    serverQueue = GetFiles(currentStorage.Name, currentFolder, isRecursive, lastSiteSync, _lastXSecondsDeviation, !lastEventId.HasValue, lastEventId);
                }

                // A listing that returned lifts any restriction on this folder; URLs are compared
                // case-insensitively.
                dFiles.RemoveFolderRestriction(f => f.FolderUrl.ToLower() == currentFolder.ToLower());
            } 
            catch (Exception ex)
            {
                // Any failure from the listing or from the database steps above lands here.
                serverQueue = null;

                // The first failure records a restriction holding the storage's last sync time
                // from SyncStateSettings and the folder's stored event id. The next attempt reads
                // its sync point from this row.
                if (!dFiles.RestrictedFolderExists(currentFolder))
                {
                    var fSettings = dFiles.FindOneFolderSettingsByUrl(currentFolder);
                    dFiles.AddRestrictedFolder(new RestrictedFolder
                    {
                        FolderUrl = currentFolder,
                        LastSyncTime = DorviVio.Windows.Common.Config.SyncStateSettings.Instance.GetLastSiteSync(currentStorage.Name),
                        LastEventId = fSettings?.LastEventId
                    }, true);
                }

                var se = ex as SoapHandlerException ?? 
                         ex.InnerException as SoapHandlerException;

                // Error -627 queues a delete task for this folder itself, attached as a child, and
                // shows the server message as a warning. The method then returns null, so Process
                // queues nothing else.
                if (se?.ErrorCode == -627)
                {
                    // path not found on Server and must be deleted in Local
                    var currentFolderItem = Item.StorageItem;
                    var eFile = new ESFiles
                    {
                        Action = 0, 
                        FileAction = QueueFileAction.Delete, 
                        EventSource = 200, 
                        Name = currentFolderItem.RelativePath, 
                        FileName = currentFolderItem.Title, 
                        FileURL = currentFolderItem.FileUrl, 
                        IsFolder = true
                    };

                    var folderQueueItem = new FileActivitySyncItem(GetTaskTypeForAction(true, QueueFileAction.Delete, false), Item.StorageItem) { ESFile = eFile};

                    Item.AddChildItem(folderQueueItem);
                    FileActivityHandler.AddToQueue(folderQueueItem);

                    Item.WarningMessage = se.ErrorMessage;
                }
                else if (se?.ErrorCode != -7)
                {
                    throw;
                }

            }

            dFiles = DownloadsDb;
            if (serverQueue != null)
            {
                // allItems keeps the full list as returned; the loops below only change
                // foldersToProcess and the stored sync rules.
                allItems = new List<ESFileInfo>(serverQueue);

                // A rename out of a synced location may need its new folder walked as a fresh
                // folder when no local copy exists to rename.
                List<ESFileInfo> allRenames = serverQueue.FindAll(f => f.WasRenamed);
                foreach (var renamedItem in allRenames)
                {
                    if (currentStorage == null)
                        break;

                    // try to add folder for rename check
                    var renamedItemSyncOptions = dFiles.FindOneSyncOptionsIsSyncedByUrl(renamedItem.OldServerPath, true);

                    if (renamedItemSyncOptions.IsSynced)
                    {
                        // check subsequent renames for old file on client
                        var isFileInClient = false;
                        var oldFileRelPath = "";
                        var prevRename = renamedItem;
                        var config = SettingsBase<Configuration>.Instance;
                        // Walks back through earlier renames in this batch until some former path
                        // exists locally. For example, with A→B at event 5 and B→C at event 9,
                        // handling B→C checks B first. It then finds A→B, because its new path is
                        // B and its id is lower, and checks A.
                        while (!isFileInClient && prevRename != null)
                        {
                            oldFileRelPath =
                                config.GetSiteByUrl(prevRename.OldServerPath)
                                    .GetLocalRelativePath(prevRename.OldServerPath);
                            var oldFileLocalPath = System.IO.Path.Combine(RootPath, oldFileRelPath);
                            isFileInClient = System.IO.File.Exists(oldFileLocalPath) ||
                                             System.IO.Directory.Exists(oldFileLocalPath);

                            var prev = prevRename;
                            prevRename = allRenames.Find(i =>
                                i.ServerPath == prev.OldServerPath && i.EventId < prev.EventId);
                        }

                        // When no former path exists locally, the rename cannot be applied on
                        // disk. A renamed folder not yet in the list is then considered for a full
                        // walk under its new URL.
                        if (!isFileInClient && renamedItem.IsFolder &&
                            !foldersToProcess.Contains(renamedItem.ServerPath))
                        {
                            oldFileRelPath = config.GetSiteByUrl(renamedItem.OldServerPath)
                                .GetLocalRelativePath(renamedItem.OldServerPath);
                            var newFileRelPath = config.GetSiteByUrl(renamedItem.ServerPath)
                                .GetLocalRelativePath(renamedItem.ServerPath);
                            // The database row at the new local path shows whether this rename was
                            // already applied locally: its OldName then equals the old path.
                            var newFileName = dFiles.FindOneFileByName(newFileRelPath);
                            var newFileLocalPath = System.IO.Path.Combine(RootPath, newFileRelPath);
                            var isNewFileInClient = System.IO.File.Exists(newFileLocalPath) ||
                                                    System.IO.Directory.Exists(newFileLocalPath);

                            // The new URL is added unless another rename in the batch moves it on
                            // again. It is also skipped when the local row already records this
                            // exact rename and the new path exists on disk.
                            if (!allRenames.Exists(i => i.OldServerPath == renamedItem.ServerPath) &&
                                (newFileName == null || string.IsNullOrEmpty(newFileName.OldName) ||
                                 newFileName.OldName != oldFileRelPath || !isNewFileInClient))
                                if (!foldersToProcess.Contains(renamedItem.ServerPath))
                                    foldersToProcess.Add(renamedItem.ServerPath);
                        }
                    }
                }

                dFiles = DownloadsDb;

                // Without recursion, sub-folders are walked by child tasks, so every live synced
                // sub-folder reported here is added to the list.
                if (!isRecursive)
                {
                    foreach (var folder in serverQueue)
                    {
                        if (currentStorage == null)
                            break;
                        var syncOption = dFiles.FindOneSyncOptionsIsSyncedByUrl(folder.ServerPath, true);
                        // Deleted and renamed folders become actions in the filter instead, and
                        // folders already in the list are not added twice.
                        if (folder.IsFolder && !folder.WasDeleted && !folder.WasRenamed && !foldersToProcess.Contains(folder.ServerPath)
                            && syncOption.IsSynced)
                        {
                            // A mapped folder reported with a new URL is walked under that new
                            // URL.
                            var folderUrl = !string.IsNullOrEmpty(folder.AFSNewUrl)
                                                ? folder.AFSNewUrl
                                                : folder.ServerPath;

                            if (!foldersToProcess.Contains(folderUrl))
                                foldersToProcess.Add(folderUrl);

                            // During a full sync, each sub-folder without settings gets a row with
                            // no time and no event id. The sub-folder's own task reads that row as
                            // a full sync.
                            if (_isFullSync)
                            {
                                // URLs shorter than the storage URL are stored under the storage
                                // URL, as UpdateFolderLastSyncTime also does.
                                var folderUri = folder.ServerPath.Length < currentStorage.Url.Length ? currentStorage.Url : folder.ServerPath;
                                var _fSettings = dFiles.FindOneFolderSettingsByUrl(folderUri);
                                if (_fSettings == null)
                                {
                                    dFiles.AddFolderSettings(new FolderSettings
                                    {
                                        FolderUrl = folderUri,
                                        LastSyncTime = DateTime.MinValue,
                                        LastEventId = null
                                    });
                                }
                            }
                        }
                    }
                }
            }

            dFiles = DownloadsDb;
            // Every live item whose lookup did not match a stored rule gets a stored rule with the
            // synced and just-added state the lookup returned.
            if (allItems != null && currentStorage != null)
            {
                allItems.FindAll(item => !item.WasDeleted && !item.WasRenamed).ForEach((fi) =>
                {
                    var su = dFiles.FindOneSyncOptionsIsSyncedByUrl(fi.ServerPath, false);
                    if (!su.IsMatched)
                        DownloadsDb.AddSyncOptions(
                            new SyncOptions
                            {
                                FileUrl = fi.ServerPath,
                                IsFolder = fi.IsFolder,
                                IsSynced = su.IsSynced,
                                IsJustAddedToSync = su.IsJustAddedToSync
                            });
                });

                string serverPath = folderItem.FileUrl;
                // serverPath is made to end in the separator, so prefix matches select only items
                // inside this folder.
                if (!serverPath.EndsWith(currentStorage.PathSeparator))
                    serverPath += currentStorage.PathSeparator;

                // All stored rules under this folder. Below they are split into direct sub-folders
                // excluded from sync (no separator after the prefix) and synced items deeper
                // inside those excluded sub-folders.
                List<SyncOptions> currentFolderSyncOptions = dFiles.FindAllSyncOptionsStartsWith(serverPath).ToList();

                // get already removed from sync subfolders
                List<SyncOptions> noSyncSubFolders = currentFolderSyncOptions.FindAll(so =>
                                                         !so.IsSynced && so.IsFolder &&
                                                         so.FileUrl.IndexOf(currentStorage.PathSeparator,
                                                             serverPath.Length) == -1);
                // get subitems of not synced subfolder for folders processing
                List<SyncOptions> childItems = currentFolderSyncOptions.FindAll(so =>
                                                   so.IsSynced &&
                                                   so.FileUrl.IndexOf(currentStorage.PathSeparator,
                                                       serverPath.Length) != -1 &&
                                                   noSyncSubFolders.Exists(f => so.FileUrl.StartsWith(f.FileUrl + currentStorage.PathSeparator)) &&
                                                   !foldersToProcess.Exists(f => so.FileUrl.StartsWith(f + currentStorage.PathSeparator)));

                // Each synced item inside an excluded sub-folder, and not already under a listed
                // folder, adds its folder to the list. For example, with prefix "S/Docs/",
                // excluded "S/Docs/Old" and synced "S/Docs/Old/Keep/a.txt", the file's folder
                // "S/Docs/Old/Keep" is added; a folder item adds itself.
                List<string> filLisr = new List<string>();
                foreach (SyncOptions childItem in childItems)
                {
                    string f = childItem.FileUrl;
                    if (!childItem.IsFolder)
                        f = f.Substring(0, f.LastIndexOf(currentStorage.PathSeparator));
                    if (!foldersToProcess.Contains(f) && !filLisr.Contains(f))
                        filLisr.Add(f);
                }

                // Sorting puts each parent URL before the URLs that extend it; duplicates and
                // folders already listed were skipped above.
                filLisr.Sort();
                foldersToProcess.AddRange(filLisr);
            }
            
            Logger.Info("allItems.Count - {0}", allItems?.Count);
            // A missing storage gives null even when a listing was obtained.
            if (currentStorage == null)
                return null;

            return allItems;
        }

        /// <summary>
        /// Persists the sync point of this pass. An event id of 0 is stored as null, which the next
        /// pass reads as no event id; under the event API that means another full sync, hence the
        /// warning.
        /// </summary>
        private void UpdateFolderLastSyncTime(string CurrentPath, StorageSettings CurrentStorage)
        {
            if (_lastEventId == 0)
            {
                Logger.Warn("Sync on: {0}, lastEventId: {1}", CurrentPath, _lastEventId);
            }
            if (!string.IsNullOrEmpty(CurrentPath) && CurrentStorage != null)
            {
                var dFiles = DownloadsDb;
                // For example, the storage root written without its trailing separator is shorter
                // than the storage URL, so it is saved under the storage URL. This matches the
                // fallback lookup in GetFilesFromServer.
                var folderUri = CurrentPath.Length < CurrentStorage.Url.Length ? CurrentStorage.Url : CurrentPath;

                var folderSettings = dFiles.FindOneFolderSettingsByUrl(folderUri);
                // IsForceSync is reset with every pass that reaches this point.
                var fSettings = new FolderSettings()
                {
                    FolderUrl    = folderUri,
                    LastSyncTime = _lastSyncTime,
                    LastEventId  = _lastEventId > 0 ? _lastEventId : (int?) null,
                    IsForceSync  = false
                };

                Logger.Debug("FolderUrl: {0}, LastSyncTime: {1}, LastEventId: {3}, IsForceSync: {2}", fSettings.FolderUrl, fSettings.LastSyncTime, fSettings.IsForceSync, fSettings.LastEventId);

                dFiles.AddFolderSettings(fSettings);

                // The just-added flag on the folder's own rule is cleared together with the sync
                // point.
                var syncOptions = dFiles.FindOneSyncOptionsByUrl(CurrentPath);
                if (syncOptions != null && syncOptions.IsJustAddedToSync)
                {
                    syncOptions.IsJustAddedToSync = false;
                    dFiles.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Classifies each server item against the local disk and the local database and returns
        /// the resulting queue. Besides server items, it may add: an entry for a missing storage
        /// folder, deletions for rows the server no longer reports (full sync only), re-queued
        /// conflict copies, and unfinished transfers. It also advances _lastEventId or
        /// _lastSyncTime from the items it accepted.
        /// </summary>
        private List<ESFiles> FilterServerQueue(List<ESFileInfo> allFiles, string CurrentFolderUrl, StorageInfo site, bool includeSubfolders)
        {
            Logger.Info("allFiles.Count - {0}, CurrentFolderUrl - {1}, site - {2}, includeSubfolders - {3}", allFiles?.Count, CurrentFolderUrl, site?.Name, includeSubfolders);

            var Settings    = SettingsBase<Configuration>.Instance;
            var useEventApi = _apiVersionProvider.IsVersion_7_2_2();
            long maxServerTime = 0;

            // lastEventId for filter on folder processing only with event api
            int lastProccessedEventId = _sinceEventId;

            // Relative local path of the folder, given a trailing backslash so it serves as a
            // prefix for database rows. For example, "Site\Docs\" has length 10.
            string localPath = Settings.GetSiteByUrl(CurrentFolderUrl)
                                               .GetLocalRelativePath(CurrentFolderUrl);
            if (!localPath.EndsWith("\\"))
            {
                localPath += "\\";
            }

            List<ESFiles> serverQueue = new List<ESFiles>(); ;
            List<ESFiles> folderQueue = new List<ESFiles>();

            try
            {
                var dFiles =   DownloadsDb;

                // load all rows with name in current folder
                var deletedFiles   = dFiles.FindAllFilesStartsWith(localPath);
                // Without subfolders, only direct children stay. For the prefix "Site\Docs\"
                // (length 10), the last backslash of "Site\Docs\a.txt" is at 9, so the row stays.
                // In "Site\Docs\Sub\b.txt" it is at 13, so that row is dropped.
                if (!includeSubfolders)
                    deletedFiles.RemoveAll(f => f.Name.LastIndexOf("\\") > localPath.Length);

                // Working copy of the folder's database rows. The loop removes each row a server
                // item matches, and the rows that remain become deletions.
                var allClientFiles = new List<ESFiles>(deletedFiles);

                var filesInProgress = DownloadsDb.FindAllFilesInProgressStartsWith(localPath);
                if (!includeSubfolders)
                    filesInProgress.RemoveAll(f => f.Name.LastIndexOf("\\") > localPath.Length);

                var filesInProgress2 = new List<ESFiles>();
                // Every in-progress row is discarded except one with Action 5 (the value set with
                // Changed), a Type other than 1, and a URL that is still synced. Discarding a row
                // also deletes its temporary file, so that transfer starts over.
                foreach (var fesFile in filesInProgress)
                {
                    if (fesFile.Type == 1 || fesFile.Action != 5)
                    {
                        filesInProgress2.Add(fesFile);
                        continue;
                    }

                    var ruleParams = dFiles.FindOneSyncOptionsIsSyncedByUrl(fesFile.FileURL, true);
                    if (!ruleParams.IsSynced)
                    {
                        Logger.Info($"FilesInProgress: ItemURL: {fesFile.Name} got in NOT SYNCED list. isItemRuleExist - {ruleParams.IsMatched}");
                        filesInProgress2.Add(fesFile);
                    }
                }
                foreach (var removeItem in filesInProgress2)
                {
                    Logger.Info("removed file in progress: " + removeItem.Name);
                    DownloadsDb.RemoveFileInProgress(removeItem.Name);

                    var tempFilePath = FSUtil.GetESTempFilename(System.IO.Path.Combine(RootPath, removeItem.Name));
                    if (File.Exists(tempFilePath))
                        File.Delete(tempFilePath);
                }

                // Reloaded so the list reflects the removals. Entries that get a queue item below
                // are dropped from it, and the rest are re-queued at the end.
                filesInProgress2 = DownloadsDb.FindAllFilesInProgressStartsWith(localPath);
                if (!includeSubfolders)
                    filesInProgress2.RemoveAll(f => f.Name.LastIndexOf("\\") > localPath.Length);

                // Mapped-folder renames met so far in the loop; later names are translated back to
                // their local location through them. Unless the pass is a full sync, the client
                // row list is emptied next, so only a full listing can produce deletions by
                // absence.
                var mappedFolderRenames = new List<RenamedFolder>();
                // Empty client files list unless full sync
                if (!_isFullSync)
                    allClientFiles.Clear();

                // A null list is an error. Only SyncAbortException is caught in this method, so
                // this exception reaches the caller.
                if (allFiles == null)
                {
                    throw new Exception("Nothing to filter!");
                }

                if (site != null)
                {
                    // When the folder is the storage root and the storage's local folder is
                    // missing, an entry naming that folder is queued first.
                    if (CurrentFolderUrl == site.Url && !Directory.Exists(System.IO.Path.Combine(RootPath, site.Name)))
                        folderQueue.Add(new ESFiles { Name = site.Name, IsFolder = true, Action = 0, EventSource = 200 });

                    //filter processed renames as cycling protect
                    Dictionary<string, string> filteredRenames  = new Dictionary<string, string>();
                    // allRenames is passed to FilterServerRenamed to follow rename chains.
                    // filteredRenames maps the old local path of each rename already classified to
                    // its new local path, so a source that an earlier rename creates counts as
                    // present.
                    List < ESFileInfo > allRenames = allFiles.FindAll(f => f.WasRenamed);

                    Logger.Info("allFiles.Count - {0}, allRenames.Count - {1}", allFiles.Count, allRenames.Count);

                    // Event ids accepted in this pass; under the event API their maximum becomes
                    // the new event id.
                    var processedEeventIds = new List<long>();
                    // Filter files queue
                    foreach (ESFileInfo file in allFiles)
                    {
                        // Cancellation is checked for each item, so a long list can be stopped
                        // part way through.
                        if (CancellationToken.IsCancellationRequested)
                            throw new SyncAbortException();

                        // Under the event API, an event at or below the starting id, or one
                        // already seen in this pass, is skipped in an incremental pass. A full
                        // sync still processes it, so the matching database row is not taken for a
                        // deletion.
                        if (useEventApi && file.EventId > 0)
                        {
                            if (file.EventId <= lastProccessedEventId || processedEeventIds.Contains(file.EventId))
                            {
                                if (!_isFullSync)
                                    continue;
                            }
                            else
                                processedEeventIds.Add(file.EventId);
                        }

                        // Events recorded as already applied: deletes and renames are skipped,
                        // while changes are still compared.
                        if (file.EventId > 0 && dFiles.ServerEventExists(file.EventId))
                        {
                            string msg = file.WasDeleted ? "DELETE" : file.WasRenamed ? "RENAME" : "CHANGE";
                            Logger.Info($"----- Already processed: Url - {file.ServerPath}, Action - {msg}, EventId - {file.EventId}, EventTime - {file.EventTime}, ServerCreateTime - {DateTimeUtil.DateTimeFromUnixTimestamp(file.ServerCreationTime).ToLocalTime()}, ServerModifyTime - {DateTimeUtil.DateTimeFromUnixTimestamp(file.ServerTime).ToLocalTime()}, ServerSize - {file.ServerSize}");
                            if (file.WasDeleted || file.WasRenamed)
                                continue;
                        }

                        // A move within the same parent folder is flagged as a rename, for example
                        // "S/D/a.txt" to "S/D/b.txt". The parent parts are compared ordinally.
                        if (file.OldServerPath != null && file.OldServerPath.Substring(0, file.OldServerPath.LastIndexOf(site.PathSeparator, StringComparison.Ordinal)) ==
                            file.ServerPath.Substring(0, file.ServerPath.LastIndexOf(site.PathSeparator, StringComparison.Ordinal)))
                            file.WasRenamed = true;

                        // A renamed item's rule is looked up at its old URL, where the local copy
                        // is.
                        var syncedUrl = file.WasRenamed ? file.OldServerPath : file.ServerPath;
                        var syncedUrlData = dFiles.FindOneSyncOptionsIsSyncedByUrl(syncedUrl, false);
                        // Without a stored rule, one is stored for the new URL with the resolved
                        // state and read back, so syncedUrlData refers to a stored row.
                        if (!syncedUrlData.IsMatched)
                        {
                            DownloadsDb.AddSyncOptions(
                                new SyncOptions()
                                {
                                    FileUrl = file.ServerPath, IsFolder = file.IsFolder, 
                                    IsSynced = syncedUrlData.IsSynced, 
                                    IsJustAddedToSync = syncedUrlData.IsJustAddedToSync
                                });
                            syncedUrlData = dFiles.FindOneSyncOptionsByUrl(file.ServerPath);
                        }

                        if (syncedUrlData.IsSynced)
                            Logger.Info($"ItemURL: {syncedUrlData.FileUrl} passed to filtering queue.");
                        else
                        {
                            // Excluded items are still classified below. In a full sync, the
                            // database row of an excluded folder itself is taken out of the
                            // deletion candidates.
                            Logger.Info($"ItemURL: {syncedUrlData.FileUrl} got in NOT SYNCED list.");
                            // handle removal from queue for full sync
                            if (_isFullSync && file.IsFolder)
                                allClientFiles.RemoveAll(f => f.FileURL == file.ServerPath);
                        }

                        bool changedOnLocal  = false;
                        bool changedOnServer = false;

                        // Every item starts as NoAction; the branches below and the finally block
                        // set the action. EventId and EventTime are copied to the queued record.
                        ESFiles ESFile = new ESFiles { Action = (int)QueueFileAction.NoAction, 
                                                       EventSource = 200, 
                                                       EventTime = file.EventTime, 
                                                       EventId = file.EventId };

                        string LocalFile = file.FileName;
                        string filePath  = string.Empty;
                        ESFiles currentFile = null;
                        string mappedFolderOldPath = string.Empty;

                        // For a mapped folder with a new URL, the old local path is computed from
                        // the current server path.
                        if (!string.IsNullOrEmpty(file.AFSNewUrl))
                        {
                            mappedFolderOldPath = System.IO.Path.Combine(RootPath, Settings.GetSiteByUrl(file.ServerPath)
                                                                               .GetLocalRelativePath(file.ServerPath));

                        }

                        try
                        {
                            // Local name relative to RootPath, taken from the site that owns the
                            // URL.
                            ESFile.Name = Settings.GetSiteByUrl(file.ServerPath)
                                                  .GetLocalRelativePath(file.ServerPath);
                            // Reference storages can give a trailing backslash, which is trimmed
                            // so that names compare equal to database rows.
                            if (site.Type == StorageType.Reference &&
                                ESFile.Name.EndsWith("\\"))
                                ESFile.Name = ESFile.Name.Substring(0, ESFile.Name.Length - 1);

                            if (file.WasRenamed)
                            {
                                Logger.Info("Rename detected, OldServerPath - " + file.OldServerPath +
                                            ", ServerPath - " + file.ServerPath);

                                ESFile.OldName = Settings.GetSiteByUrl(file.OldServerPath)
                                                         .GetLocalRelativePath(file.OldServerPath);
                                if (site.Type == StorageType.Reference && ESFile.OldName.EndsWith("\\"))
                                    ESFile.OldName = ESFile.OldName.Substring(0, ESFile.OldName.Length - 1);

                                Logger.Info("Rename detected, OldName - " + ESFile.OldName + ", Name - " +
                                            ESFile.Name);
                            }

                            // Names under a mapped folder renamed earlier in this batch are mapped
                            // back to the old prefix, where the items still are on disk. For
                            // example, OldName "Site\A\" and NewName "Site\B\" turn "Site\B\x.txt"
                            // into "Site\A\x.txt". Only renames met earlier in allFiles apply.
                            var matchedRename = mappedFolderRenames.Find(f => ESFile.Name.StartsWith(f.NewName));
                            if (matchedRename != null)
                            {
                                ESFile.Name = ESFile.Name.Replace(matchedRename.NewName, matchedRename.OldName);
                            }

                            long serverSize = file.ServerSize;
                            long serverTime = file.ServerTime;

                            // The reported FileName may carry directories; only its last part is
                            // kept.
                            LocalFile = System.IO.Path.GetFileName(file.FileName);

                            filePath = System.IO.Path.Combine(RootPath, ESFile.Name);

                            ESFile.IsFolder = file.IsFolder;
                            // A folder is only looked for when no file of that name exists.
                            bool fileExistsLocally   = File.Exists(filePath);
                            bool folderExistsLocally = !fileExistsLocally && Directory.Exists(filePath);

                            var temporaryFile = filePath + GalsaRio.Common.Constants.EXT_ESTEMP;

                            Logger.Info("File: " + file.ServerPath + " FilePath: " + filePath);

                            if (File.Exists(temporaryFile) &&
                                !_syncCommonService.CheckServerChangingInLSI(ESFile.Name, serverSize, serverTime, currentFile))
                            {
                                try
                                {
                                    _ = new FileInfo(temporaryFile).Length;
                                }
                                catch (Exception e)
                                {
                                    Logger.Error(e);
                                }
                            }

                            // Existing file: the database row is compared with the disk and with
                            // the server values to find which side changed.
                            if (fileExistsLocally)
                            {
                                Logger.Info("file exist!");

                                currentFile = dFiles.FindOneFileByName(ESFile.Name);

                                changedOnLocal =
                                    _syncCommonService.CheckLocalChangingInLSI(ESFile.Name, filePath, currentFile);
                                changedOnServer =
                                    _syncCommonService.CheckServerChangingInLSI(ESFile.Name, serverSize,
                                        serverTime, currentFile);
                                Logger.Info("file changed on server - " + changedOnServer +
                                            "; file changed locally - " + changedOnLocal);
                                // Both sides changed. When FSUtil.CompareFiles returns true for
                                // the server size and time, a conflict is raised. If the name
                                // already carries a critical local-copy suffix, the record only
                                // gets an error and keeps NoAction. When CompareFiles returns
                                // false, the local change is ignored and the file is downloaded.
                                if (changedOnLocal && changedOnServer)
                                {
                                    // serverTime is in Unix seconds; the comparison uses local
                                    // time.
                                    var epoch = new DateTime(1970, 1, 1);
                                    if (FSUtil.CompareFiles(filePath, serverSize,
                                        epoch.AddSeconds(serverTime).ToLocalTime()))
                                    {
                                        if (!CheckLocalcopyCritical(filePath))
                                        {
                                            ESFile.Action = 7;
                                            ESFile.FileAction = QueueFileAction.FileConflict;
                                        }
                                        else
                                        {
                                            ESFile.Error = true;
                                            ESFile.ErrorMessage = $"Localcopy filename is too long: {LocalFile}";
                                            Logger.Error(new Exception(ESFile.ErrorMessage));
                                        }
                                    }
                                    else
                                    {
                                        changedOnLocal = false;
                                    }
                                }

                                // A server-only change maps to Changed, which is a download, and a
                                // local-only change maps to Add, which is an upload. With neither,
                                // the row's error is cleared and the rule's just-added flag is
                                // reset.
                                if (!changedOnLocal && changedOnServer)
                                {
                                    ESFile.Action = 5;
                                    ESFile.FileAction = QueueFileAction.Changed;
                                }
                                else if (changedOnLocal && !changedOnServer)
                                {
                                    ESFile.Action = 6;
                                    ESFile.FileAction = QueueFileAction.Add;
                                }
                                else if (!changedOnLocal && !changedOnServer && currentFile != null)
                                { 
                                    DownloadsDb.UpdateFile((Files)currentFile, f => { f.Error = false; f.ErrorMessage = null; });

                                    if (syncedUrlData.IsMatched && syncedUrlData.IsJustAddedToSync)
                                    {
                                        DownloadsDb.UpdateSyncOptions(syncedUrlData, so => { so.IsJustAddedToSync = false;});
                                    }
                                }

                                // FilterServerRenamed classifies the rename and may override the
                                // action chosen above.
                                if (file.WasRenamed)
                                {
                                    FilterServerRenamed(ESFile, filteredRenames, allRenames);
                                }
                            }
                            else if (folderExistsLocally)
                            {
                                // Existing folder: a rename goes to FilterServerRenamed, and a
                                // folder without a database row is queued as Changed.
                                currentFile = dFiles.FindOneFileByName(ESFile.Name);
                                if (file.WasRenamed)
                                {
                                    FilterServerRenamed(ESFile, filteredRenames, allRenames);
                                }
                                else if (currentFile == null)
                                {
                                    ESFile.Action = 5;
                                    ESFile.FileAction = QueueFileAction.Changed;
                                }
                            }
                            else
                            {
                                // Nothing on disk: a rename goes to FilterServerRenamed. Anything
                                // else is queued as Changed, which maps to a download for files
                                // and to CreateFolderSyncTask for folders.
                                if (file.WasRenamed)
                                {
                                    FilterServerRenamed(ESFile, filteredRenames, allRenames);
                                }
                                else if (!ESFile.IsFolder || !folderExistsLocally)
                                {
                                    ESFile.Action     = 5;
                                    ESFile.FileAction = QueueFileAction.Changed;
                                }
                            }
                        }
                        finally
                        {

                            // Runs even when the classification throws. The matched database row
                            // is removed from the deletion candidates by name, ignoring case,
                            // using the old name for renames. More than one match is logged as an
                            // error.
                            if (file.WasRenamed
                                    ? allClientFiles.RemoveAll((f1) => f1.Name.ToLower() == ESFile.OldName.ToLower()) > 1
                                    : allClientFiles.RemoveAll((f1) => f1.Name.ToLower() == ESFile.Name.ToLower()) > 1)
                            {
                                Logger.Error("!!!!! Multiple files removed from deletedFiles by Name - " + ESFile.Name);
                            }

                            // A hidden local path gets no action, whatever was chosen above.
                            if (FSUtil.isFileHidden(System.IO.Path.Combine(RootPath, ESFile.Name)))
                            {
                                ESFile.Action = (int) QueueFileAction.NoAction;
                                ESFile.FileAction = QueueFileAction.NoAction;
                            }

                            // A folder with a new mapped URL becomes a RenameMappedFolder action
                            // with its old and new local paths. The prefix pair is remembered for
                            // later items. In a full sync, the rows under the old path leave the
                            // deletion candidates.
                            if ((file.IsFolder && !string.IsNullOrEmpty(file.AFSNewUrl)))
                            {
                                string localPathNew = string.Empty;
                                // Each relative path is the site name plus the part of the URL
                                // after the site URL, with slashes turned into backslashes.
                                string mappedFolderNewRelPath = System.IO.Path.Combine(site.Name,
                                    file.AFSNewUrl.Substring(site.Url.Length).Replace("/", "\\"));
                                string mappedFolderOldRelPath = System.IO.Path.Combine(site.Name,
                                    file.ServerPath.Substring(site.Url.Length).Replace("/", "\\"));
                                localPathNew = System.IO.Path.Combine(RootPath, mappedFolderNewRelPath);
                                ESFile.Action = 9;
                                ESFile.FileAction = QueueFileAction.RenameMappedFolder;
                                ESFile.MappedFolderNewPath = localPathNew;
                                ESFile.MappedFolderOldPath = mappedFolderOldPath;

                                mappedFolderRenames.Add(new RenamedFolder
                                {
                                    OldName = mappedFolderOldRelPath + "\\",
                                    NewName = mappedFolderNewRelPath + "\\"
                                });

                                if (_isFullSync)
                                    allClientFiles.RemoveAll((f) =>
                                        f.Name.StartsWith(mappedFolderOldRelPath + "\\"));
                            }

                            // A server delete overrides every earlier choice.
                            if (file.WasDeleted)
                            {
                                ESFile.Action = 2;
                                ESFile.FileAction = QueueFileAction.Delete;
                            }

                            // A change of checkout lock or checkout owner replaces the action with
                            // CheckedOutChange, but only when the database row itself has
                            // NoAction.
                            if (currentFile != null)
                            {
                                if (currentFile.CheckedOutLock != file.CheckedOutLock ||
                                    currentFile.CheckedOutBy != file.CheckOutBy)
                                {
                                    if (currentFile.Action == (int) QueueFileAction.NoAction)
                                    {
                                        ESFile.Action     = 12;
                                        ESFile.FileAction = QueueFileAction.CheckedOutChange;
                                    }
                                }
                            }

                            ESFile.FileName           = LocalFile;
                            // A mapped-folder rename (Action 9) points at the new URL; every other
                            // record points at the reported server path.
                            ESFile.FileURL            = ESFile.Action == 9
                                                            ? file.AFSNewUrl
                                                            : file.ServerPath;
                            ESFile.ServerLMT          = file.ServerTime;
                            ESFile.ServerCreationTime = file.ServerCreationTime;
                            ESFile.ServerSize         = file.ServerSize;
                            ESFile.CheckedOutLock     = file.CheckedOutLock;
                            ESFile.CheckedOutBy       = file.CheckOutBy;

                            // A server delete of a file that has a conflict record becomes an
                            // upload instead, and the conflict record is dropped.
                            if (ESFile.Action == 2
                                && !ESFile.IsFolder && dFiles.ExistsConflictFile(ESFile.Name))
                            {
                                ESFile.Action = 6;
                                ESFile.FileAction = QueueFileAction.Add;
                                dFiles.RemoveConflictFile(ESFile.Name);
                            }
                            else if (ESFile.Action == 10 &&
                                     !ESFile.IsFolder && dFiles.ExistsConflictFile(ESFile.OldName))
                            {
                                // A move (Action 10) of a file whose old name has a conflict
                                // record becomes Changed at the new name. The conflict record is
                                // queued separately as an upload with EventSource 100 and then
                                // removed.
                                ESFile.Action = 5;
                                ESFile.FileAction = QueueFileAction.Changed;


                                var cESFile = dFiles.FindOneConflictFileByName(ESFile.OldName);
                                cESFile.Action = 4;
                                cESFile.FileAction = QueueFileAction.Add;
                                cESFile.EventSource = 100;
                                folderQueue.Add(cESFile);

                                DownloadsDb.RemoveConflictFile(ESFile.OldName);
                            }

                            // Tracks the newest server time among items that get an action,
                            // leaving out the storage folder itself. It takes the later of
                            // creation and modify time, and for deletes and renames also the event
                            // time, each only if it is before now. For example, creation 1000,
                            // modify 1500 and now 2000 give 1500; a rename with event time 1800
                            // gives 1800.
                            if (ESFile.Name != site.Name && ESFile.Action != 0)
                            {
                                if (file.ServerCreationTime > 0 || file.ServerTime > 0)
                                {
                                    var maxProcessedServerTime =
                                        DateTimeUtil.DateTimeToUnixTimestamp(DateTime.UtcNow);
                                    long lastServerTimeToProceed = 0;

                                    if (file.ServerCreationTime > 0 &&
                                        file.ServerCreationTime < maxProcessedServerTime)
                                    {
                                        lastServerTimeToProceed = file.ServerCreationTime;
                                    }

                                    if (file.ServerTime > lastServerTimeToProceed &&
                                        file.ServerTime < maxProcessedServerTime)
                                    {
                                        lastServerTimeToProceed = file.ServerTime;
                                    }

                                    if (file.WasDeleted || file.WasRenamed)
                                    {
                                        var eventServerTime = DateTimeUtil.DateTimeToUnixTimestamp(file.EventTime);
                                        if (eventServerTime > lastServerTimeToProceed &&
                                            eventServerTime < maxProcessedServerTime)
                                        {
                                            lastServerTimeToProceed = eventServerTime;
                                        }
                                    }

                                    if (lastServerTimeToProceed > maxServerTime)
                                    {
                                        maxServerTime = lastServerTimeToProceed;
                                    }
                                }
                            }

                            // Items left with NoAction are not queued, and a leftover temporary
                            // transfer file next to them is deleted.
                            if (ESFile.Action == (int) QueueFileAction.NoAction)
                            {
                                string temporaryFile =
                                    System.IO.Path.Combine(RootPath,
                                        ESFile.Name + GalsaRio.Common.Constants.EXT_ESTEMP);
                                if (File.Exists(temporaryFile))
                                {
                                    File.Delete(temporaryFile);
                                }

                                if (currentFile == null)
                                {
                                    Logger.Info("Action - 0 but file not found DownloadFiles - " + ESFile.Name +
                                                " !!!!!");
                                    currentFile = ESFile;
                                }
                            }
                            else
                            {
                                // Queued items are removed from the in-progress list, so the same
                                // name is not queued twice.
                                folderQueue.Add(ESFile);
                                filesInProgress2.RemoveAll((f) => f.Name == ESFile.Name);
                            }

                            Logger.Info(
                                $"----- File processed: Name - {ESFile.Name}, Action - {ESFile.FileAction.ToString()}, ServerCreateTime - {DateTimeUtil.DateTimeFromUnixTimestamp(ESFile.ServerCreationTime).ToLocalTime()}, ServerModifyTime - {DateTimeUtil.DateTimeFromUnixTimestamp(ESFile.ServerLMT).ToLocalTime()}, ServerSize - {ESFile.ServerSize}");
                        }
                    }

                    // Under the event API, the highest processed id raises _lastEventId; when no
                    // event was processed, the starting id is used. Otherwise the newest accepted
                    // server time raises _lastSyncTime if it is before now. Neither value goes
                    // down here.
                    if (useEventApi)
                    {
                        if (processedEeventIds.Count > 0)
                        {
                            lastProccessedEventId = (int)processedEeventIds.Max();
                        }
                        Logger.Debug("Processed events: {0}, maxProcessedEventId: {1}", processedEeventIds.Count, lastProccessedEventId);
                        if (lastProccessedEventId > _lastEventId)
                            _lastEventId = lastProccessedEventId;
                    } 
                    else if (maxServerTime > 0)
                    {
                        var maxDateTime = DateTimeUtil.DateTimeFromUnixTimestamp(maxServerTime);
                        if (maxDateTime > _lastSyncTime && maxDateTime < DateTime.UtcNow)
                            _lastSyncTime = maxDateTime;
                    }

                    // The remaining rows were not reported by the server. Each becomes a delete
                    // unless its rule is not synced or it lies in a restricted folder.
                    List<ESFiles> filesToDelete = new List<ESFiles>();
                    // If deleted files not containing in server queue, Should be deleted
                    foreach (ESFiles file in allClientFiles)
                    {
                        // A row without a stored URL gets one built from the site URL and the part
                        // of the name after the site name and its separator. For example, site
                        // name "Docs" and name "Docs\a.txt" append "a.txt" to the site URL.
                        if (string.IsNullOrEmpty(file.FileURL))
                        {
                            // Backward compatibility 
                            file.FileURL = site.Url + file.Name.Substring(site.Name.Length + 1);
                        }

                        var ruleParams = dFiles.FindOneSyncOptionsIsSyncedByUrl(file.FileURL, true);
                        if (!(ruleParams.IsSynced))
                        {
                            continue;
                        }

                        if (DownloadsDb.RestrictedFolderHasFile(file.FileURL))
                        {
                            continue;
                        }

                        filesToDelete.Add(file);
                    }

                    Logger.Info("Files to delete count: " + filesToDelete.Count + " (not found in server response)");
                    foreach (var fileToDelete in filesToDelete)
                    {
                        fileToDelete.Action     = 2;
                        fileToDelete.FileAction = QueueFileAction.Delete;
                        // EventSource 200 is the same value the server-driven records above carry.
                        fileToDelete.EventSource = 200;
                        Logger.Info("File to delete: " + fileToDelete.Name + ", Action: " + fileToDelete.FileAction);
                        folderQueue.Add(fileToDelete);
                    }

                    filesToDelete.Sort((f1, f2) => f2.IsFolder && !f1.IsFolder ? -1 : f1.IsFolder && !f2.IsFolder ? 1 : f2.Name.CompareTo(f1.Name));
                }

                // add files in progress to the queue if not yet added
                foreach (var fip in filesInProgress2)
                {
                    if (dFiles.FindOneSyncOptionsIsSyncedByUrl(fip.FileURL, true)
                        .IsSynced && !folderQueue.Exists(f => f.Name == fip.Name && f.Action == 2))
                    {
                        fip.IsFolder = false;
                        Logger.Info("added file in progress: " + fip.Name + " action: " + fip.FileAction + " isFolder: " + fip.IsFolder);
                        folderQueue.Add(fip);
                    }
                }

                // The result holds every queued record in the order it was added.
                foreach (var fileInfo in folderQueue)
                {
                    serverQueue.Add(fileInfo);
                }
            }
            catch (SyncAbortException ex)
            {
                // Cancellation leaves as a new SyncAbortException that wraps the original.
                throw new SyncAbortException(ex);
            }
            finally
            {
                Logger.Debug("LastSiteSync: Site - {0}, Time - {1}, EventId - {2}", site?.Name, _lastSyncTime, _lastEventId);
            }

            return serverQueue;
        }

        /// <summary>
        /// Returns true when the file name (without extension) already ends in a local-copy suffix
        /// whose number has reached LOCALCOPY_MAX, so another conflict copy would not get a usable
        /// name. LOCALCOPY_REGEX_TMPL gets the user name that local copies carry, taken as the
        /// conflict list takes it, so for user "jdoe" a name like "report_jdoe05" gives digit
        /// "05" → 5 ≥ 5 → critical. A suffix with no digits counts as 0.
        /// </summary>
        private bool CheckLocalcopyCritical(string fileName)
        {
            // The user name is taken from the first source that is not empty: the SOAP session's
            // full name; then the configured user name (the SSO name when AD is used), stripped of
            // any domain prefix and of any part after @; and last the Windows user name.
            string username = SoapManager.Instance.UserFullName;
            if (string.IsNullOrEmpty(username))
            {
                var userSettings = Configuration.Instance.UserSettings;
                username = userSettings.IsUsingAD ? ShareSoapHandler.Instance.SsoFqdnUsername : userSettings.UserName;
                username = username?.Substring(username.IndexOf("\\") + 1).Split('@')[0];
            }
            if (string.IsNullOrEmpty(username))
                username = System.Environment.UserName;
            // Matches the name without extension, ignoring case, with the user name escaped. For
            // example, "plan_user103" gives the group "03", which is below the limit, and
            // "plan_user1x" does not match.
            Match match = Regex.Match(System.IO.Path.GetFileNameWithoutExtension(fileName), LOCALCOPY_REGEX_TMPL.Replace("{0}", Regex.Escape(username)), RegexOptions.IgnoreCase);
            if (match.Success)
            {
                string digit = match.Groups[1].Value;
                return int.Parse(string.IsNullOrEmpty(digit) ? "0" : digit) >= LOCALCOPY_MAX;
            }
            else
                return false;
        }

        /// <summary>
        /// Chooses the action for a server rename. It picks Move when the source is on disk or an
        /// earlier rename in this batch creates it. It picks NoAction when the database shows the
        /// rename already applied or a later rename in the batch follows it. Otherwise it picks
        /// Changed, but only for items directly in this folder. It may rewrite ESFile.OldName to
        /// the current name in the database row.
        /// </summary>
        private void FilterServerRenamed(ESFiles ESFile, Dictionary<string, string> filteredRenames, List<ESFileInfo> allRenames)
        {
            var dFiles = DownloadsDb;

            string srcFilePath = System.IO.Path.Combine(RootPath, ESFile.OldName);
            bool isSrcFileExistsInClient =
                System.IO.Directory.Exists(srcFilePath) || File.Exists(srcFilePath);
            // check file in lsi by new name
            if (!isSrcFileExistsInClient)
            {
                // The source may already have been moved locally. A row whose OldName is this old
                // name gives its current name as the source. srcFilePath keeps the original path
                // for the checks below.
                var lsiFile = dFiles.FindOneFileByOldName(ESFile.OldName);
                if (lsiFile != null)
                {
                    ESFile.OldName = lsiFile.Name;
                    isSrcFileExistsInClient = true;
                }
            }

            // A source recorded as the target of an earlier rename in this pass counts as present.
            if (isSrcFileExistsInClient || filteredRenames.Values.Contains(srcFilePath))
            {
                // if target for rename exists and destination name in lsi == OldName
                var lsiFile = dFiles.FindOneFileByName(ESFile.Name);
                // A row at the new name that records this old name means the move has already
                // happened.
                if (lsiFile != null && lsiFile.OldName == ESFile.OldName)
                {
                    ESFile.Action     = (int) QueueFileAction.NoAction;
                    ESFile.FileAction = QueueFileAction.NoAction;
                }
                else
                {
                    ESFile.Action     = 10;
                    ESFile.FileAction = QueueFileAction.Move;
                }

                // Only the first rename from a given source is recorded.
                if (!filteredRenames.ContainsKey(srcFilePath))
                    filteredRenames.Add(srcFilePath, System.IO.Path.Combine(RootPath, ESFile.Name));
            }
            else
            {
                // Source missing: the result is NoAction when the target is on disk and its row
                // records this rename.
                string targetFilePath = System.IO.Path.Combine(RootPath, ESFile.Name);
                bool targetFileExistsInClient = File.Exists(targetFilePath) | Directory.Exists((targetFilePath));

                ESFiles lsiFile = dFiles.FindOneFileByName(ESFile.Name);
                if (lsiFile != null && lsiFile.OldName == ESFile.OldName && targetFileExistsInClient)
                {
                    ESFile.Action     = (int)QueueFileAction.NoAction;
                    ESFile.FileAction = QueueFileAction.NoAction;
                }
                else
                {
                    // check for subsequent rename
                    var newFileUrl = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(ESFile.Name).GetServerPath(ESFile.Name);
                    // Looks for a later rename in the batch that starts at this item's new URL.
                    var nextRename = allRenames.Find(f => f.OldServerPath == newFileUrl);
                    ESFileInfo prevNextRename = null; // used to store last rename before file processed
                    ESFiles cycledRenamedFile = null;
                    if (nextRename != null)
                    {
                        // Follows the chain forward by increasing event id until a rename whose
                        // new path has a database row. For example, after B→C at event 9 and C→D
                        // at event 12, with a row at C, the loop stops with prevNextRename B→C and
                        // nextRename C→D.
                        while (nextRename != null && cycledRenamedFile == null)
                        {
                            cycledRenamedFile = dFiles.FindOneFileByName(nextRename.RelativePath);
                            prevNextRename = nextRename;
                            nextRename = allRenames.Find(f => f.OldServerPath == nextRename.ServerPath 
                                                              && f.EventId > nextRename.EventId);
                        }

                        // When the chain ends without a row, the first follow-up rename is
                        // restored, so the item gets NoAction.
                        if (nextRename == null 
                            && cycledRenamedFile == null)
                        {
                            nextRename = allRenames.Find(f => f.OldServerPath == newFileUrl);
                        }
                    }

                    // NoAction when a later rename remains, or when the database row already
                    // records the last rename followed.
                    if (nextRename != null || (cycledRenamedFile != null && prevNextRename != null &&
                        cycledRenamedFile.OldName == prevNextRename.OldRelativePath &&
                        cycledRenamedFile.Name == prevNextRename.RelativePath))
                    {
                        ESFile.Action     = (int) QueueFileAction.NoAction;
                        ESFile.FileAction = QueueFileAction.NoAction;
                    }
                    else
                    {
                        // Otherwise the item is queued as Changed only when its parent folder is
                        // this folder.
                        if (IsProcessInCurrentFolder(ESFile.Name))
                        {
                            ESFile.Action     = 5;
                            ESFile.FileAction = QueueFileAction.Changed;
                        }
                        else
                        {
                            ESFile.Action     = (int) QueueFileAction.NoAction;
                            ESFile.FileAction = QueueFileAction.NoAction;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Compares the parent directory of the relative name with this item's relative path,
        /// ignoring case; for example, "Site\Docs\a.txt" counts as being in "Site\Docs".
        /// </summary>
        private bool IsProcessInCurrentFolder(string esName)
        {
            if (System.IO.Path.GetDirectoryName(esName).Equals(Item.StorageItem.RelativePath, StringComparison.CurrentCultureIgnoreCase))
                return true;
            return false;
        }

        /// <summary>
        /// Fetches the raw change list and records the id it started from in _sinceEventId. It uses
        /// the event-based GetFilesChanges for a full sync or on newer APIs, and otherwise the SOAP
        /// call for changes in the last X seconds. A returned last event id replaces _lastEventId.
        /// Server errors are rethrown, inside an AggregateException when the async call failed, for
        /// GetFilesFromServer to inspect. Other errors are logged and give null, as does
        /// cancellation.
        /// </summary>
        private List<ESFileInfo> GetFiles(string storageName, string path, bool isRecursive, DateTime lastSiteSync, int lastXSecDeviation, bool returnLastEventId, int? sinceEventId)
        {
            // Set before the cancellation check, so FilterServerQueue always sees the starting id
            // of the latest request.
            _sinceEventId = sinceEventId ?? 0;
            if (CancellationToken.IsCancellationRequested)
            {
                Logger.Error(" +++++ IsSyncAborted = true, returning...");
                return null;
            }

            try
            {
                List<ESFileInfo> allStorageItems = null;
                if (_isFullSync || _apiVersionProvider.IsVersion_7_2_2() || _apiVersionProvider.IsV13)
                {
                    this.LogI($"FullSync for: " + storageName);
                    this.LogI("GetFilesChanges on: {0}, sinceEventId: {1}", path, sinceEventId);
                    // Blocks on the async call, so its failures arrive wrapped in an
                    // AggregateException.
                    var serverQueue = DriveFilesApi.GetFilesChanges(storageName, path, sinceEventId).Result;

                    allStorageItems = serverQueue.Events.ToList().ConvertAll(f => new ESFileInfo(f));
                    if (serverQueue.LastEventId != null)
                    {
                        _lastEventId = serverQueue.LastEventId.Value;
                    }
                }
                else
                {
                    // For example, a last sync 10 minutes ago with a deviation of 60 asks for 660
                    // seconds.
                    long lastXSeconds = GetLastXSecInterval(lastSiteSync, lastXSecDeviation);
                    this.LogI("GetFilesForLastXSeconds on: {0} for last {1} seconds ({2})", path, lastXSeconds, TimeSpan.FromSeconds(lastXSeconds));
                    GetFilesSoapResult response = StorageSoapHandler.Instance.GetFileChangesInLastXSec(storageName, path, isRecursive, lastXSeconds, returnLastEventId, sinceEventId);
                    allStorageItems = response.Result;
                    if (response.LastEventId != null)
                    {
                        _lastEventId = response.LastEventId.Value;
                    }
                }

                this.LogI("SyncResult on : {0}, lastEventId: {1}, Count: {2}", path, _lastEventId, allStorageItems.Count);

                return allStorageItems;
            }
            catch (Exception exception)
            {
                if (exception is SoapHandlerException)
                    throw;

                if (exception is AggregateException aggrEx)
                {
                    // Handle raises a new AggregateException holding the server errors it does not
                    // mark as handled. Other inner errors are logged, and null is returned.
                    aggrEx.Handle(e =>
                                  {
                                      if (e is SoapHandlerException)
                                          return false;

                                      Logger.Error(exception, "");
                                      return true;
                                  });

                    return null;
                }

                Logger.Error(exception, "");
                return null;
            }
        }

        /// <summary>
        /// Resolves the server URL for a relative local path and reports whether its rule is
        /// synced. When no site matches, the lookup gets a null URL.
        /// </summary>
        private bool CheckFileIsInSync(string relPath)
        {
            var currentSite =
                SettingsBase<Configuration>.Instance.GetSiteByRelativePath(relPath);
            string esFileUrl = currentSite?.GetServerPath(relPath);

            return DownloadsDb.FindOneSyncOptionsIsSyncedByUrl(esFileUrl, true).IsSynced;
        }

        /// <summary>
        /// Seconds to ask for: the time elapsed since the last sync plus the deviation, or 0 when
        /// no sync time is known. For example, 300 s elapsed with a 30 s deviation gives 330.
        /// Errors are logged and give 0.
        /// </summary>
        private long GetLastXSecInterval(DateTime lastSiteSync, int lastXSecDeviation)
        {
            long lastXSeconds = 0;
            try
            {
                if (lastSiteSync == DateTime.MinValue)
                {
                    lastXSeconds = 0;
                }
                else
                {
                    lastXSeconds =
                        (long) (DateTime.UtcNow - lastSiteSync).TotalSeconds +
                        lastXSecDeviation;
                }
            }
            catch (Exception e)
            {
                Logger.LogI("lastSiteSync - {0}, lastXSecDeviation - {1}", e, lastSiteSync, lastXSecDeviation);
            }

            return lastXSeconds;

        }
    }
}
