/*
 * Runs a sync upload of one local file through an UploadStorageFileTask and turns its result into
 * the sync task's outcome. Before uploading, the queue handler lets message recipients veto the
 * upload, and it skips missing files whose names look like Office temporary files, setting a
 * warning instead. ProcessSyncFile runs three overridable steps in order: PreProcessUpload
 * prepares the parameters, ProcessUpload runs the upload, and PostProcessUpload throws on failure
 * or records the file as synced.
 */
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Timers;
using GalaSoft.MvvmLight.Messaging;
using System.IO;
using System.Text.RegularExpressions;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Services;

namespace DorviVio.Windows.Sync.Tasks.Local
{
    public class UploadStorageFileSyncTask : LocalFileSyncTask
    {
        /// <summary>
        /// Matches file names of exactly eight uppercase letters or digits with no extension, such
        /// as A1B2C3D4.
        /// </summary>
        private static string MS_OFFICE_TEMP_FILE_REGEX = "^[A-Z0-9]{8}$";
        protected UploadStorageFileTask UploadTask { get; set; }

        public UploadStorageFileSyncTask(FileActivitySyncItem item, CommonService commonService, StorageSoapHandler storageSoap, IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper,
          SyncCommonService syncCommonService, SoapManager soapManager, IDriveFilesApi driveFilesApi, IMessenger messenger, IApplication application) :
          base(item, commonService, storageSoap, fileActivityHandler, dbContextHelper, syncCommonService, messenger)
        {
            UploadTask = new UploadStorageFileTask(Item, application, dbContextHelper, commonService,
              storageSoap, soapManager, driveFilesApi, messenger);
        }

        protected override void UploadQueueItemHandler()
        {
            // IsCanSync starts true and the messenger delivers the message synchronously, so any
            // recipient can clear it to block the upload. The item then only gets a warning.
            CheckCanSyncFileMessage checkMessage = new CheckCanSyncFileMessage(Item.StorageItem.RelativePath)
            {
                IsCanSync = true,
                FileActivityItem = Item
            };

            _messenger.Send<CheckCanSyncFileMessage>(checkMessage);

            if (!checkMessage.IsCanSync)
            {
                Item.WarningMessage = Resources.LocaleStrings.Instance.StringFileAlreadyOpenedWarning;
                return;
            }

            // All three conditions must hold; a name like A1B2C3D4 that still exists on disk is
            // uploaded normally.
            if (!string.IsNullOrEmpty(Item.LocalPath)
              && !File.Exists(Item.LocalPath)
              && Regex.IsMatch(Path.GetFileName(Item.LocalPath), MS_OFFICE_TEMP_FILE_REGEX)
              )
            {
                Item.WarningMessage = Resources.LocaleStrings.Instance.StringMSOfficeTempFileWarning;
                return;
            }

            base.UploadQueueItemHandler();
        }

        protected override Common.SoapResults.EventIdSoapResult ProcessSyncFile(ESFiles ESFile)
        {
            PreProcessUpload(ESFile);
            ProcessUpload(ESFile);
            return PostProcessUpload(ESFile);
        }

        protected virtual void PreProcessUpload(ESFiles ESFile)
        {
            // Existing upload parameters are kept and only gain IsIgnoreSameFileContentError;
            // parameters of any other type are replaced by a fresh UploadFileParameters.
            UploadFileParameters uploadParams = Item.Parameters as UploadFileParameters;
            if (uploadParams == null)
            {
                uploadParams = new UploadFileParameters();
            }
            uploadParams.IsIgnoreSameFileContentError = true;
            Item.Parameters = uploadParams;
        }

        protected virtual void ProcessUpload(ESFiles ESFile)
        {
            UploadTask.ProcessUpload();
        }

        protected virtual Common.SoapResults.EventIdSoapResult PostProcessUpload(ESFiles ESFile)
        {
            // Failure is read from the upload task's item status. The stored exception becomes the
            // inner exception when present; otherwise only the error text is used.
            if (UploadTask.Item.Status == FileActivityStatus.Failed)
            {
                if (UploadTask.Item.Error != null)
                {
                    throw new FileActivityException(UploadTask.Item.Error.Message, UploadTask.Item.Error);
                }
                else
                {
                    throw new FileActivityException(UploadTask.Item.ErrorMessage);
                }
            }

            //Mark as synced
            if (!cancellationTokenSource.IsCancellationRequested)
            {
                // Skipped after cancellation, so a cancelled upload is not recorded as synced.
                DownloadsDb.AddSyncOptions(new SyncOptions
                {
                    FileUrl = ESFile.FileURL,
                    IsFolder = false,
                    IsSynced = true,
                    IsJustAddedToSync = false
                });
            }

            // No event id result is produced, so callers of ProcessSyncFile receive null.
            return null;
        }

        public override void Cancel()
        {
            base.Cancel();
            // The upload task is a separate object with its own Cancel, so it is cancelled in
            // addition to the base task.
            UploadTask.Cancel();
        }
    }
}
