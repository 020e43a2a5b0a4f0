/*
 * Base task for uploading one local file as part of a backup. It reports progress through
 * BackupUploadStatusMessage: StartUpload before the work, EndUpload when the item finishes, and
 * Error on failure, which BackupService records. Derived classes supply the actual transfer by
 * overriding ProcessBackup, which Process calls with the item's ESFile.
 */
using System;
using DorviVio.Windows.Common.Enums;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Timers;
using GalaSoft.MvvmLight.Messaging;
using System.IO;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;

namespace DorviVio.Windows.Sync.Tasks.Backup
{
    public class LocalFileBackupTask : FileActivitySyncTask
    {
        protected IMessenger _messenger;
        protected SyncCommonService _syncCommonService;

        /// <summary>
        /// When set, Process asks SyncCommonService to check the target drive before announcing the
        /// upload start.
        /// </summary>
        protected bool IsCheckDriveOverflow { get; set; }

        public LocalFileBackupTask(FileActivitySyncItem item, CommonService commonService, StorageSoapHandler storageSoap, IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper, 
            SyncCommonService syncCommonService, IMessenger messenger) :
             base(item, commonService, storageSoap, fileActivityHandler, dbContextHelper)
        {
            _messenger = messenger;
            _syncCommonService = syncCommonService;

            //Map local path to root directory
            RootPath = Item.LocalPath.Substring(0, Item.LocalPath.IndexOf(Path.DirectorySeparatorChar) + 1);
        }

        private void Item_Finished(FileActivityItem item)
        {
            // The handler removes itself first, so one subscription produces exactly one EndUpload
            // message.
            item.Finished -= Item_Finished;
            _messenger.Send<BackupUploadStatusMessage>(new BackupUploadStatusMessage() { BackupAction = BackupAction.EndUpload, File = SyncItem.ESFile });
        }

        protected override void Process()
        {
            // Subscribing before any other work means an item that finishes during processing
            // still triggers EndUpload.
            Item.Finished += Item_Finished;

            string driveName = SyncItem.StorageItem.Root.Title;

            if (IsCheckDriveOverflow)
            {
                _syncCommonService.CheckDriveOverflow(driveName);
            }

            _messenger.Send<BackupUploadStatusMessage>(new BackupUploadStatusMessage() { BackupAction = BackupAction.StartUpload, File = SyncItem.ESFile });

            ProcessBackup(SyncItem.ESFile);
        }

        protected virtual void ProcessBackup(ESFiles ESFile)
        {
        }

        protected override void ProcessException(Exception ex)
        {
            base.ProcessException(ex);

            // ErrorMessage must be set before sending, because the BackupService handler copies it
            // into the recorded error.
            SyncItem.ESFile.ErrorMessage = ex.Message;
            _messenger.Send<BackupUploadStatusMessage>(new BackupUploadStatusMessage() { BackupAction = BackupAction.Error, File = SyncItem.ESFile });
        }

    }
}
