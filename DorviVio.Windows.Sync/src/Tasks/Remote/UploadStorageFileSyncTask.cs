/*
 * Uploads a local file to storage as a sync step, wrapping an UploadStorageFileTask.
 * ProcessSyncFile runs three stages in order. PreProcessUpload asks message recipients whether the
 * file may be synced and makes sure upload parameters exist that ignore same-content errors.
 * ProcessUpload runs the upload. PostProcessUpload turns a failed status into an exception and,
 * unless cancelled, records the file as synced. The public ProcessUpload runs only the first two
 * stages.
 */
#region

using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Exceptions.FileActivity;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.ViewModel.Sync;
using GalsaRio.Common;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using DorviVio.Windows.Sync.Timers;
using GalaSoft.MvvmLight.Messaging;

#endregion

namespace DorviVio.Windows.Sync.Tasks.Remote
{
    public class UploadStorageFileSyncTask : RemoteFileSyncTask
    {
        /// <summary>
        /// Subclasses may replace this task. Every stage and Cancel use whatever instance it holds.
        /// </summary>
        protected UploadStorageFileTask UploadTask { get; set; }

        public UploadStorageFileSyncTask(FileActivitySyncItem item,
            CommonService commonService,
            StorageSoapHandler storageSoap,
            IFileActivityHandler fileActivityHandler,
            IDbContextHelper dbContextHelper,
            SoapManager soapManager,
            IDriveFilesApi driveFilesApi,
            IMessenger messenger,
            IApplication application) : base(item, commonService, storageSoap, fileActivityHandler, dbContextHelper,
            messenger)
        {
            UploadTask = new UploadStorageFileTask(Item, application, dbContextHelper, commonService, storageSoap, soapManager, driveFilesApi, messenger);
        }

        /// <summary>
        /// This entry point runs on SyncItem.ESFile and skips PostProcessUpload, so a caller gets
        /// no failure exception and no SyncOptions row from it.
        /// </summary>
        public void ProcessUpload()
        {
            PreProcessUpload(SyncItem.ESFile);
            ProcessUpload(SyncItem.ESFile);
        }

        protected override FileProcessResult ProcessSyncFile(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            PreProcessUpload(ESFile);
            ProcessUpload(ESFile);
            return PostProcessUpload(ESFile, dFiles);
        }

        protected virtual void PreProcessUpload(ESFiles ESFile)
        {
            var checkMessage = new CheckCanSyncFileMessage(Item.StorageItem.RelativePath)
            {
                FileActivityItem = Item
            };
            // IsCanSync is read after Send returns, so the recipients answer by setting it on the
            // message itself. A false answer aborts with FileAlreadyOpenedException before any
            // upload work starts.
            _messenger.Send(checkMessage);

            if (!checkMessage.IsCanSync)
            {
                throw new FileAlreadyOpenedException();
            }

            // Parameters that are null or of another type are replaced with new
            // UploadFileParameters. Existing upload parameters are kept and changed in place.
            var prevParams = Item.Parameters as UploadFileParameters;
            if (prevParams == null)
            {
                prevParams = new UploadFileParameters();
            }

            // An upload whose content matches the server copy is not treated as an error during
            // sync.
            prevParams.IsIgnoreSameFileContentError = true;

            Item.Parameters = prevParams;
        }

        protected virtual void ProcessUpload(ESFiles ESFile)
        {
            UploadTask.ProcessUpload();
        }

        protected virtual FileProcessResult PostProcessUpload(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            // A Failed status becomes a FileActivityException, wrapping the stored error when
            // there is one and otherwise using the error message text.
            if (UploadTask.Item.Status == FileActivityStatus.Failed)
            {
                if (UploadTask.Item.Error != null)
                {
                    throw new FileActivityException(UploadTask.Item.Error.Message, UploadTask.Item.Error);
                }

                throw new FileActivityException(UploadTask.Item.ErrorMessage);
            }

            // A cancelled upload is not marked as synced, yet the method still returns SUCCESS.
            if (!cancellationTokenSource.IsCancellationRequested)
            {
                dFiles.AddSyncOptions(new SyncOptions
                {
                    FileUrl = ESFile.FileURL,
                    IsFolder = false,
                    IsSynced = true,
                    IsJustAddedToSync = false
                });
            }

            return FileProcessResult.SUCCESS;
        }

        /// <summary>
        /// Cancelling the base task first and then the upload task also stops an upload already
        /// running inside UploadTask.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            UploadTask.Cancel();
        }
    }
}
