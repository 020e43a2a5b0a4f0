/*
 * Backs up one file by handing the work to an UploadStorageFileTask built around this task's Item.
 * ProcessBackup runs three steps in fixed order: set upload parameters, run the upload, then turn
 * a Failed status on the inner task's item into a FileActivityException so the backup machinery
 * sees the failure. Cancelling this task also cancels the inner upload task.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Timers;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Sync.Tasks.Backup
{
    public class UploadFileBackupTask : LocalFileBackupTask
    {
        /// <summary>
        /// Created once in the constructor with this task's Item, so parameters set in
        /// PreProcessUpload are applied before the inner upload runs.
        /// </summary>
        private UploadStorageFileTask _uploadTask { get; set; }

        public UploadFileBackupTask(FileActivitySyncItem item,
                                    CommonService commonService,
                                    StorageSoapHandler storageSoap,
                                    IFileActivityHandler fileActivityHandler,
                                    IDbContextHelper dbContextHelper,
                                    SyncCommonService syncCommonService,
                                    SoapManager soapManager,
                                    IDriveFilesApi driveFilesApi,
                                    IMessenger messenger,
                                    IApplication application)
           : base(item,
                  commonService,
                  storageSoap,
                  fileActivityHandler,
                  dbContextHelper,
                  syncCommonService,
                  messenger)
        {
            _uploadTask = new UploadStorageFileTask(Item,
                                                    application,
                                                    dbContextHelper,
                                                    commonService,
                                                    storageSoap,
                                                    soapManager,
                                                    driveFilesApi,
                                                    messenger);
        }

        protected override void ProcessBackup(ESFiles ESFile)
        {
            PreProcessUpload(ESFile);
            ProcessUpload(ESFile);
            PostProcessUpload(ESFile);
        }

        protected virtual void PreProcessUpload(ESFiles ESFile)
        {
            // The as-cast yields null both when no parameters exist and when they are of another
            // type; in either case a fresh UploadFileParameters replaces them.
            var parameters = Item.Parameters as UploadFileParameters;

            if (parameters == null)
                parameters = new UploadFileParameters();

            // Set on every call, so any caller-supplied parameters are overridden for this flag
            // before the upload starts.
            parameters.IsIgnoreSameFileContentError = true;
            Item.Parameters = parameters;
        }

        protected virtual void ProcessUpload(ESFiles ESFile)
        {
            _uploadTask.ProcessUpload();
        }

        /// <summary>
        /// Returns null whenever the upload did not fail; on failure an attached Error is wrapped
        /// as the inner exception with its message, otherwise only ErrorMessage is thrown.
        /// </summary>
        protected virtual EventIdSoapResult PostProcessUpload(ESFiles ESFile)
        {
            if (_uploadTask.Item.Status == FileActivity.ViewModel.FileActivity.FileActivityStatus.Failed)
            {
                if (_uploadTask.Item.Error != null)
                    throw new FileActivityException(_uploadTask.Item.Error.Message, _uploadTask.Item.Error);
                else
                    throw new FileActivityException(_uploadTask.Item.ErrorMessage);
            }

            return null;
        }

        /// <summary>
        /// The base task is cancelled first, then the inner upload task.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            _uploadTask.Cancel();
        }
    }
}
