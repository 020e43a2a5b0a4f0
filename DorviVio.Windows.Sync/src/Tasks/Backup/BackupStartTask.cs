/*
 * Task for the start of a backup run. It receives the same dependencies as BackupFinishTask,
 * including the shared BackupService and the backups SOAP handler, and keeps them in fields. Its
 * Process override has an empty body, so its own processing step performs no work.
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
    public class BackupStartTask : FileActivitySyncTask
    {
        IMessenger _messenger;
        BackupService _backupService;
        BackupsSoapHandler _backupsSoapHandler;

        public BackupStartTask(FileActivitySyncItem item, CommonService commonService, StorageSoapHandler storageSoap, IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper, 
            IMessenger messenger, BackupService backupService, BackupsSoapHandler backupsSoapHandler) :
          base(item, commonService, storageSoap, fileActivityHandler, dbContextHelper)
        {
            _messenger = messenger;
            _backupService = backupService;
            _backupsSoapHandler = backupsSoapHandler;
        }

        protected override void Process()
        {
        }

        /// <summary>
        /// Reads the localized failure text from the application resources on each access rather
        /// than caching it.
        /// </summary>
        [MethodDecoration]
        static string sBackupFailed { get { return (string)Application.Current.Resources["StringBackupFailed"]; } }
    }
}
