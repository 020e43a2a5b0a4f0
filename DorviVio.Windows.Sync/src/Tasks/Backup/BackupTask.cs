/*
 * Runs one scheduled backup pass: it checks in turn that the server supports backups, that a
 * schedule exists, that admin or user folders are configured, that the app is online and active,
 * and that no backup is already running. It then takes the first configured storage flagged as a
 * user backup, starts a backup on the server for the schedule and enqueues every folder as an
 * upload child item of this task. A BackupStartTask is queued before the children, and
 * AllChildItemsFinished queues a BackupFinishTask once they are all done.
 */
#region Using Directives

using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using System;
using System.Linq;
using System.Collections.Generic;
using DorviVio.Windows.Common.Soap;
using Microsoft.Extensions.Logging;

#endregion

namespace DorviVio.Windows.Sync.Tasks.Backup
{
    public class BackupTask : FileActivityTask
    {
        ShareSoapHandler _shareSoapHandler;
        BackupsSoapHandler _backupsSoapHandler;

        private readonly ILogger<BackupTask> _logger;
        private UploadQueueService _uploadQueueService;

        private BackupService _backupService;
        private IFileActivityHandler _fileActivityHandler;
        private Common.SoapManager _soapManager;
        /// <summary>
        /// Resolved by name from the lifetime scope in the constructor, so construction fails if no
        /// timer is registered under "BackupTimer"; Process stops it.
        /// </summary>
        private ITimer _backupTimer;

        public BackupTask(FileActivity.ViewModel.FileActivity.FileActivityItem item, BackupsSoapHandler backupsSoapHandler, UploadQueueService uploadQueueService, ShareSoapHandler shareSoapHandler, BackupService backupService, IFileActivityHandler fileActivityHandler, Common.SoapManager soapManager, ILogger<BackupTask> logger, ILifetimeScope resolver)
            : base(item)
        {
            _shareSoapHandler = shareSoapHandler;
            _backupsSoapHandler = backupsSoapHandler;
            _uploadQueueService = uploadQueueService;
            _backupService = backupService;
            _fileActivityHandler = fileActivityHandler;
            _soapManager = soapManager;
            _logger = logger;
            _backupTimer = resolver.ResolveNamed<ITimer>("BackupTimer");
        }

        /// <summary>
        /// Unsubscribes itself first, so one started backup produces exactly one BackupFinishTask;
        /// children are cleared only after the finish task has been queued.
        /// </summary>
        private void AllChildItemsFinished(FileActivity.ViewModel.FileActivity.FileActivityItem item)
        {
            _logger.LogDebug(" +++*** Backup Finished.");

            Item.AllChildItemsFinished -= AllChildItemsFinished;

            _fileActivityHandler.AddToQueue(new FileActivityTimerItem(typeof(BackupFinishTask)));
            Item.ClearChildItems();
        }

        /// <summary>
        /// Each guard below sets a user-visible title and returns early, and those early returns
        /// leave the backup timer running.
        /// </summary>
        protected override void Process()
        {
            if (!_shareSoapHandler.IsSupportBackups)
            {
                _logger.LogDebug("Backup feature not supported!");
                Item.StorageItem.Title = "Backup feature not supported.";
                return;
            }
                
            if (_backupService.Schedule == null)
            {
                _logger.LogDebug("Backup schedule not defined.");
                Item.StorageItem.Title = "No backup schedule configured.";
                return;
            }

            // Both lists must be empty to stop here; one folder in either list is enough to
            // continue.
            if (_backupService.AdminFolders.Count == 0 && _backupService.UserFolders.Count == 0)
            {
                _logger.LogDebug("No paths for backup configured!");
                Item.StorageItem.Title = "No folders to backup configured.";
                return;
            }

            _logger.LogDebug("Check isOnlineAndActive - {0}", _soapManager.IsAppOnlineAndActive);
            if (_soapManager.IsAppOnlineAndActive)
            {
                _logger.LogDebug("Try check Backup is not running");
                if (!_backupService.IsBackupAlreadyRunning())
                {
                    _logger.LogDebug("Checked Backup is not running");
                    // Cleared only when a new run is actually about to start, so errors from the
                    // previous run stay visible while offline or while a run is in progress.
                    _backupService.Errors.Clear();

                    var configuration = Configuration.Instance;

                    _logger.LogDebug("Configured Drives:\n - " + string.Join("\n - ", configuration.Storages.ConvertAll(s => $"{s.Name}: backup - {s.IsUserBackup}")));
                    _logger.LogDebug("Try get Backup storage settings from config");
                    
                    // Only the first storage with IsUserBackup is used, even if several are
                    // flagged; none flagged throws, and the timer is then not stopped.
                    var backupSettings = GalsaRio.Common.Config.SettingsBase<Configuration>.Instance.Storages.FirstOrDefault(s => s.IsUserBackup);
                    if (backupSettings == null)
                    {
                        throw new Exception("Backup drive not defined.");
                    }

                    Item.StorageItem.Title += "Backup Next Run - (Now)";

                    _logger.LogDebug($"Backup storage settings: {backupSettings}.");
                    ProcessBackup(backupSettings.Name);
                }
            }

            // Reached when offline, when a backup is already running, or after the children have
            // been enqueued.
            _backupTimer.Stop();
        }

        /// <summary>
        /// Admin folders come before user folders, and every folder is pointed at the chosen backup
        /// drive before being enqueued.
        /// </summary>
        private void ProcessBackup(string backupDriveName)
        {
            _logger.LogDebug("Start ProccessBackup method.");

            var foldersToProcess  = new List<ESFiles>(_backupService.AdminFolders);
            foldersToProcess.AddRange(_backupService.UserFolders);
            foldersToProcess.ForEach(f => f.StorageName = backupDriveName);

            if (foldersToProcess.Count > 0)
            {
                _logger.LogDebug($"Start Backup with Schedule Id: {_backupService.Schedule.Id}");
                // The id returned by the server is kept on the shared BackupService so later tasks
                // of the same run can use it.
                _backupService.BackupId = _backupsSoapHandler.StartBackup(_backupService.Schedule.Id);

                // Subscribed before any child is added, so completion of even quickly finishing
                // children is observed.
                Item.AllChildItemsFinished += AllChildItemsFinished;

                _fileActivityHandler.AddToQueue(new FileActivityTimerItem(typeof(BackupStartTask)));

                // The root comes from the first folder only, so with admin folders present it is
                // the first admin folder's mapped path.
                string rootPath = foldersToProcess[0].MappedFolderNewPath;

                _logger.LogDebug("FoldersToProcess: " + string.Join(";", foldersToProcess));

                _uploadQueueService.EnqueueUploadItems(foldersToProcess, rootPath, SyncType.Backup).ForEach(_item => Item.AddChildItem(_item));
            }
        }
    }
}
