/*
 * Builds and runs one sync cycle as a chain of child items under the main item. Process checks
 * that the file-system watcher has been quiet for a minute, then adds child items in a fixed
 * order: an optional auto-provision refresh, a backup-schedule refresh, and, when sync is needed,
 * the shared-storage, shared-count and unsynced-item tasks and one drive sync per storage.
 * Children before the first drive sync are queued one at a time as each finishes; every drive sync
 * is queued at once. A watcher message received during the run makes the cycle end by queueing a
 * retry marked as waiting for the watcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using System.Diagnostics;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common.Config;
using DorviVio.Windows.Common.Config;
using GalsaRio.Log;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Common;
using DorviVio.Windows.LocalStore;

namespace DorviVio.Windows.Sync.Tasks
{
    /// <summary>
    /// A plain pair of old and new folder names.
    /// </summary>
    public class RenamedFolder
    {
        private string fOldName = string.Empty;

        private string fNewName = string.Empty;

        public string OldName
        {
            get { return fOldName; }
            set { fOldName = value; }
        }

        public string NewName
        {
            get { return fNewName; }
            set { fNewName = value; }
        }
    }

    public class MainSyncTask : DorviVio.Windows.FileActivity.Tasks.FileActivityTask
    {
        #region Fields
        private IFileActivityHandler _fileActivityHandler;
        private IDbContextHelper _dbContextHelper;
        private IApiVersionProvider _apiVersionProvider;
        private ISyncStatusProvider _syncStatusProvider;
        private IFileSystemWatcherStatusProvider _fileSystemWatcherStatusProvider;
        private IMessenger _messenger;
        private List<StorageSettings> _storagesList = null;
        /// <summary>
        /// Fetched from the helper on each access rather than cached.
        /// </summary>
        private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();
        /// <summary>
        /// Once any watcher message says the task cannot start, this stays true for the rest of
        /// this instance and triggers a retry when all children finish.
        /// </summary>
        private bool _isFSWhappened = false;
        #endregion

        #region .ctor
        public MainSyncTask(FileActivityItem item,
            IFileActivityHandler fileActivityHandler,
            IDbContextHelper dbContextHelper,
            IApiVersionProvider apiVersionProvider,
            ISyncStatusProvider syncStatusProvider,
            IFileSystemWatcherStatusProvider fileSystemWatcherStatusProvider,
            IMessenger messenger) : base(item)
        {
            _fileActivityHandler = fileActivityHandler;
            _dbContextHelper = dbContextHelper;
            _apiVersionProvider = apiVersionProvider;
            _syncStatusProvider = syncStatusProvider;
            _fileSystemWatcherStatusProvider = fileSystemWatcherStatusProvider;
            _messenger = messenger;
            // The registration is removed in Item_AllChildItemsFinished, so this instance keeps
            // receiving watcher messages until the whole cycle ends.
            _messenger.Register<FileSystemWatcherMessage>(this, FSWMessageHandler);
        }
        #endregion

        private void FSWMessageHandler(FileSystemWatcherMessage message)
        {
            // OR-assignment keeps the flag set even if a later message allows starting.
            _isFSWhappened |= !message.IsCanStartTask;
        }

        protected override void Process()
        {
            Item.AllChildItemsFinished += Item_AllChildItemsFinished;

            // Sync only starts if the last watcher event is more than one minute old; otherwise
            // the task cancels and is marked to retry in a minute.
            if (_fileSystemWatcherStatusProvider.LastNFQEventTime.AddMinutes(1) < DateTime.UtcNow)
            {
                // Add refresh storages by autoprovision task if need (First Run, or new day)
                AddCheckRefreshStoragesByAutoProvisionTask();

                if (Item.ChildItems.Count > 0)
                {
                    // Only the first child is queued here; MainSyncChildTask_Finished queues the
                    // rest in order.
                    Item.ChildItems[0].Finished += MainSyncChildTask_Finished;
                    _fileActivityHandler.AddToQueue(Item.ChildItems[0]);
                }

            }
            else
            {
                Item.Finished += Item_Finished;
                Cancel(DorviVio.Windows.FileActivity.Resources.LocaleStrings.Instance.StringErrorTaskWaitingForFSW);
            }
        }

        private void MainSyncChildTask_Finished(FileActivityItem item)
        {
            item.Finished -= MainSyncChildTask_Finished;

            // Finds the finished child's position and queues the next one. If the next child is a
            // drive sync, it and every child after it are queued together with no further
            // chaining. For example, with children [backup, shared, unsynced, driveA, driveB],
            // each finish queues the next until unsynced finishes, then driveA and driveB are
            // queued at once.
            int idx = Item.ChildItems.IndexOf(item);
            if ((idx != -1) && idx < Item.ChildItems.Count - 1)
            {
                FileActivityItem nextItem = Item.ChildItems[idx + 1];
                if (nextItem is FileActivitySyncItem syncItem && syncItem.TaskType == typeof(DriveSyncTask))
                {
                    for (int i = idx + 1; i < Item.ChildItems.Count; i++)
                    {
                        FileActivityItem wItem = Item.ChildItems[i];
                        _fileActivityHandler.AddToQueue(wItem);
                    }
                }
                else
                {
                    nextItem.Finished += MainSyncChildTask_Finished;
                    _fileActivityHandler.AddToQueue(nextItem);
                }
            }
        }

        private void Item_Finished(FileActivityItem obj)
        {
            Item.Finished -= Item_Finished;
            // Applied when the cancelled task finishes, so the FSW status replaces the
            // cancellation status.
            SetFSWWaitingStatus(Item);
        }

        private void Item_AllChildItemsFinished(FileActivityItem item)
        {
            Item.AllChildItemsFinished -= Item_AllChildItemsFinished;
            // Stops watcher messages for this instance before deciding on a retry.
            _messenger.Unregister(this);
            Logger.Debug("ALL Sync tasks finished. IsSyncing - {0}", _syncStatusProvider.IsSyncing);

            // A new MainSyncTask timer item is queued with FSW waiting status, so the next cycle
            // is held for a minute instead of running right away.
            if (_isFSWhappened)
            {
                Logger.Warn("Sync was cancelled by FSW!");
                var timerItem = new FileActivityTimerItem(typeof(MainSyncTask));
                SetFSWWaitingStatus(timerItem);
                _fileActivityHandler.AddToQueue(timerItem);
            }
            else if (Item.Status == FileActivityStatus.Completed)
            {
                // Clear error message if everything is fine
                Item.ErrorMessage = "";
            }

            // Children are cleared after every cycle, so the next Process call builds a fresh
            // chain.
            Item.ClearChildItems();
        }

        private void SetFSWWaitingStatus(FileActivityItem faItem)
        {
            // Marks the item failed with one attempt and schedules the next attempt one minute
            // from now in local time.
            faItem.Status = FileActivityStatus.Failed;
            faItem.LastFailedAttemptTime = DateTime.Now;
            faItem.NextAttempTime = DateTime.Now.AddMinutes(1);
            faItem.FailureKind = FileActivityFailureKind.FSW;
            faItem.ErrorMessage = DorviVio.Windows.FileActivity.Resources.LocaleStrings.Instance.StringErrorTaskWaitingForFSW;
            faItem.FailedAttempts = 1;
        }

        private bool CheckIfRefreshStoragesByAutoProvisionNeed()
        {
            var userSettingsIsFirstRun = SettingsBase<Configuration>.Instance.UserSettings.IsFirstRun;
            var autoProvisionTaskIsFirstRun = AutoProvisionTask.IsFirstRun;

            var isAutoProvision = SettingsBase<CommonSettings>.Instance.IsAutoProvision;

            // No refresh is considered unless at least one of the three flags is set.
            if (userSettingsIsFirstRun || isAutoProvision || autoProvisionTaskIsFirstRun)
            {
                Logger.Info("Auto provision: {0}, First Run (config): {1}, First Run (task): {2}",
                    isAutoProvision,
                    userSettingsIsFirstRun,
                    autoProvisionTaskIsFirstRun);
                var syncState = SettingsBase<SyncStateSettings>.Instance;
                var config = SettingsBase<Configuration>.Instance;
                bool isApiVersion_7_1_1 = _apiVersionProvider.IsVersion_7_1_1();
                bool isApiVersion_8_1_0 = _apiVersionProvider.IsVersion_8_1_0();
                // The ID check only runs on API 7.1.1; on other versions it is false.
                bool hasAnyStorageWithIdZero = isApiVersion_7_1_1 ? SettingsBase<Configuration>.Instance.Storages.Find((s) => s.Id == 0 || s.StorageSpaceId == 0) != null : false;
                Logger.Info("Auto provision: isV7.1.1: {0}, hasStorageId = 0: {1}", isApiVersion_7_1_1, hasAnyStorageWithIdZero);
                if (isApiVersion_7_1_1 && hasAnyStorageWithIdZero)
                {
                    // Resetting to DateTime.MinValue (day 1 of the year) makes the day comparison
                    // below differ on any day except the first of the year.
                    syncState.LastConfigRetrieval = DateTime.MinValue;
                }

                if (isApiVersion_8_1_0 && config.Upgrade810FirstRun)
                {
                    syncState.LastConfigRetrieval = DateTime.MinValue;
                }
                // First-run flags force a refresh; otherwise the UTC day must differ from the last
                // retrieval day and local time must be past 00:05. For example, last day 100 and
                // today 101 at 00:03 gives false, and at 00:10 gives true. An auto-provision
                // setting alone never forces a refresh.
                var retrieveConfigNeed = userSettingsIsFirstRun ||
                    autoProvisionTaskIsFirstRun ||
                    ((DateTime.UtcNow.DayOfYear != syncState.LastConfigRetrieval.DayOfYear) && (DateTime.Now.TimeOfDay.TotalMinutes > 5));
                if (retrieveConfigNeed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each Add method adds its child and then calls the next, which fixes the order in which
        /// children are queued.
        /// </summary>
        private void AddCheckRefreshStoragesByAutoProvisionTask()
        {
            if (CheckIfRefreshStoragesByAutoProvisionNeed())
            {
                var autoProvisionItem = new FileActivityTimerItem(typeof(AutoProvisionTask));
                Item.AddChildItem(autoProvisionItem);
            }

            // Add Refresh Backup Schedule Item
            AddRefreshBackupScheduleTask();
        }

        private void AddRefreshBackupScheduleTask()
        {
            var refreshBackupScheduleItem = new FileActivityTimerItem(typeof(RefreshBackupScheduleTask));
            Item.AddChildItem(refreshBackupScheduleItem);

            AddCheckRefreshSharedStoragesTask();
        }

        private void AddCheckRefreshSharedStoragesTask()
        {
            // IsSyncNeeded also fills _storagesList, which AddSyncDrivesTasks reads, so the drive
            // tasks are only added after it returns true.
            if (IsSyncNeeded())
            {
                var refreshSharedItem = new FileActivityTimerItem(typeof(RefreshSharedStoragesTask));
                Item.AddChildItem(refreshSharedItem);

                AddReloadSharedInCountTask();
            }
        }

        private void AddReloadSharedInCountTask()
        {
            var reloadSharedInItem = new FileActivityTimerItem(typeof(ReloadSharedInCountTask));
            Item.AddChildItem(reloadSharedInItem);

            AddProcessUnsyncedFoldersAndFilesTask();
        }

        private void AddProcessUnsyncedFoldersAndFilesTask()
        {
            var processUnsyncedFoldersAndFilesItem = new FileActivityTimerItem(typeof(ProcessUnsyncedFoldersAndFilesTask));
            Item.AddChildItem(processUnsyncedFoldersAndFilesItem);

            AddSyncDrivesTasks();
        }

        private void AddSyncDrivesTasks()
        {
            // Sorts own storages before shared ones, then by name; for example, shared "A", own
            // "Z" and own "B" sort to B, Z, A.
            _storagesList.Sort((StorageSettings s1, StorageSettings s2) =>
            {
                if (s1.IsShared != s2.IsShared && !s1.IsShared)
                    return -1;

                if (s1.IsShared != s2.IsShared && !s2.IsShared)
                    return 1;

                return s1.Name.CompareTo(s2.Name);
            });

            _storagesList.ForEach(s =>
            {
                Logger.Info(" ** Storage - {0}", s.Name);
            });

            for (int i = 0; i < _storagesList.Count; i++)
            {
                // One drive sync child per storage, in sorted order.
                FileActivitySyncItem syncItem = new FileActivitySyncItem(typeof(DriveSyncTask), new RootItem(_storagesList[i]));
                Item.AddChildItem(syncItem);
            }
        }

        public bool IsSyncNeeded()
        {
            //check global setting from Options/Preferences
            if (SettingsBase<Configuration>.Instance.UserSettings.DesktopSync)
            {
                // copy to prevent concurent modification of dbResults
                _storagesList = new List<StorageSettings>(SettingsBase<Configuration>.Instance.Storages);
                Logger.Info(" * Syncing Storages: storagesList.Count - {0}", _storagesList.Count);

                var dFiles = DownloadsDb;
                // Keeps storages whose policy allows desktop sync and that have synced options
                // under their URL, or a synced entry for the URL with trailing separators removed.
                // For example, URL "Team/" with separator "/" is looked up as "Team".
                _storagesList = _storagesList.FindAll(s => s.PolicySettings.DesktopSync && 
                    (dFiles.ExistsSyncedOptionsStartsWith(s.Url) ||
                    (dFiles.FindOneSyncOptionsByUrl(s.Url.TrimEnd(s.PathSeparator.ToArray()))?.IsSynced ?? false)));

                Logger.Info(" * Syncing Storages (filtered by SyncOptions): storagesList.Count - {0}", _storagesList.Count);

                if (_storagesList.Count > 0)
                    return true;
            }
            // When desktop sync is off, _storagesList is left as it was.
            return false;
        }
    }
}
