/*
 * Closes a backup run on the server and turns any collected upload errors into a task failure.
 * Process first sends the errors gathered in the shared BackupService to LogBackupErrors, then
 * calls FinishBackup with the same BackupId whether or not the log send worked. Both outcomes are
 * logged, and the task throws afterwards when errors exist or the finish call failed, so the
 * server finish call always happens before the task is failed.
 */
using System.Windows;
using DorviVio.Windows.Common.Enums;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Log;
using GalsaRio.Log.Aspects;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using DorviVio.Windows.Common;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;

namespace DorviVio.Windows.Sync.Tasks.Backup
{
    public class BackupFinishTask : FileActivitySyncTask
    {
        IMessenger _messenger;
        BackupService _backupService;
        BackupsSoapHandler _backupsSoapHandler;

        public BackupFinishTask(FileActivitySyncItem item, CommonService commonService, StorageSoapHandler storageSoap, IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper, 
            IMessenger messenger, BackupService backupService, BackupsSoapHandler backupsSoapHandler) :
          base(item, commonService, storageSoap, fileActivityHandler, dbContextHelper)
        {
            _messenger = messenger;
            _backupService = backupService;
            _backupsSoapHandler = backupsSoapHandler;
        }

        protected override void Process()
        {
            //Send backup logs
            if (_backupService.Errors.Count > 0)
            {
                var logsResult = _backupsSoapHandler.LogBackupErrors(_backupService.BackupId, _backupService.Errors.ToArray());
                if (!logsResult.Result)
                {
                    Logger.Error("Backup send logs is unsuccessfully: ID - {0}, Errors - {1}", _backupService.BackupId, logsResult.ErrorMessage);
                }
            }

            //Finish Backup
            var finishResult = _backupsSoapHandler.FinishBackup(_backupService.BackupId);
            if (finishResult.Result)
            {
                if (_backupService.Errors.Count == 0)
                    Logger.Debug("Backup finished successfully: ID - {0}", _backupService.BackupId);
                else
                    Logger.Error("Backup finished successfully, but has errors: ID - {0}", _backupService.BackupId);
            }
            else
            {
                Logger.Error("Backup finished unsuccessfully: ID - {0}, Errors - {1}", _backupService.BackupId, finishResult.ErrorMessage);
            }

            // The throw comes after the finish call and its log line. For example, two collected
            // errors with a successful finish log the "finished successfully, but has errors" line
            // and still throw, so the task ends as failed.
            if (_backupService.Errors.Count > 0 || !finishResult.Result)
            {
                throw new FileActivityException(sBackupFailed);
            }
        }

        /// <summary>
        /// Reads the localized failure text from the running WPF application's resources on every
        /// access rather than caching it. If the key holds no entry, the cast yields null.
        /// </summary>
        [MethodDecoration]
        static string sBackupFailed { get { return (string)Application.Current.Resources["StringBackupFailed"]; } }
    }
}
