/*
 * Uploads a local file either as a delta against the server copy or as a normal full upload. When
 * the server reports the file with a size above zero, the task downloads the server's signature
 * into a temporary file beside the local one. It then builds a delta file from the local file and
 * that signature and switches the item's parameters to a delta upload before calling the upload
 * task. Otherwise the original parameters stay in place and the same upload task sends the whole
 * file. The temporary signature and delta files are removed whether the upload succeeds or throws.
 */
using System;
using System.IO;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.Delta.Helpers;
using DorviVio.Windows.Sync.Delta.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.Sync.Delta.Tasks;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Common;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Common;

namespace DorviVio.Windows.Sync.Tasks.Local
{
    public class UploadStorageFileDeltaSyncTask : UploadStorageFileSyncTask
    {
        DownloadStorageFileDeltaTask _downloadSignatureTask;

        public UploadStorageFileDeltaSyncTask(FileActivitySyncItem item, CommonService commonService, StorageSoapHandler storageSoap, IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper, 
            SyncCommonService syncCommonService, IMessenger messenger, IApplication application, SoapManager soapManager, IDriveFilesApi driveFilesApi) :
            base(item, commonService, storageSoap, fileActivityHandler, dbContextHelper, syncCommonService, soapManager, driveFilesApi, messenger, application)
        {
            // Replaces the upload task set by the base constructor, which runs first. The delta
            // upload task and the signature download task share the same Item.
            UploadTask = new UploadStorageFileDeltaTask(Item, application, dbContextHelper, commonService,
                storageSoap, soapManager, driveFilesApi, messenger);
            _downloadSignatureTask = new DownloadStorageFileDeltaTask(Item, dbContextHelper, commonService, soapManager);
        }

        public void ProcessUpload()
        {
            ProcessUpload(SyncItem.ESFile);
        }

        protected override void ProcessUpload(ESFiles ESFile)
        {
            // The original parameters are captured before Item.Parameters is overwritten for the
            // signature download, so their flags can be copied into the delta parameters later.
            UploadFileParameters initialParams = Item.Parameters as UploadFileParameters;

            string localPath = Item.LocalPath;
            // Temporary file paths are the local path plus the signature and delta extension
            // constants, so both files sit next to the source file.
            string localSignaturePath = localPath + GalsaRio.Common.Constants.EXT_SIGNATURE;
            string localDeltaPath = localPath + GalsaRio.Common.Constants.EXT_DELTA;

            try {
                ESFileInfo serverFileInfo = UploadTask.GetServerFileInfo(Item.StorageItem.FileUrl, Item.StorageItem.Drive);
                if (serverFileInfo != null && serverFileInfo.ServerSize > 0) {
                    Logger.Debug("File exist on server, processing with Delta Upload...");

                    //First try to download a signature
                    DownloadFileDeltaParameters downloadParameters = new DownloadFileDeltaParameters { IsFileSignature = true };
                    Item.Parameters = downloadParameters;
                    _downloadSignatureTask.ProcessDownload();

                    // OperationId is read back from the same parameter object after the first
                    // download; an empty Guid skips the follow-up call.
                    Guid downloadId = downloadParameters.OperationId;
                    if (downloadId != Guid.Empty) {
                        //Do second download to track the status
                        Item.Parameters = new DownloadFileDeltaParameters() { IsFileSignature = true, OperationId = downloadId };
                        _downloadSignatureTask.ProcessDownload();
                    }

                    // A missing or zero-length signature fails the task before any delta is built;
                    // the finally block still runs the cleanup.
                    if (!File.Exists(localSignaturePath) || new FileInfo(localSignaturePath).Length == 0) {
                        throw new FileNotFoundException("Signature file not found !", localSignaturePath);
                    }

                    FileDeltaHelper.GenerateDelta(localPath, localSignaturePath, localDeltaPath);
                    if (!File.Exists(localDeltaPath) || new FileInfo(localDeltaPath).Length == 0) {
                        throw new FileNotFoundException("Delta file not found !", localDeltaPath);
                    }

                    // Null original parameters give null category and tag ids and false for every
                    // flag. The IsIgnoreSameFileContentError value set by PreProcessUpload in the
                    // base class carries over into the delta parameters.
                    Item.Parameters = new UploadFileDeltaParameters {
                        ClearCategoriesId = initialParams?.ClearCategoriesId,
                        DocTagsId = initialParams?.DocTagsId,
                        IsDeleteFilesAfterUpload = initialParams?.IsDeleteFilesAfterUpload ?? false,
                        IsIgnoreSameFileContentError = initialParams?.IsIgnoreSameFileContentError ?? false,
                        IsOverwriteConfirmationRequired = initialParams?.IsOverwriteConfirmationRequired ?? false,
                        IsFileDelta = true
                    };
                }
                else {
                    Logger.Debug("File does not exist on server, processing with Normal Upload...");
                }

                UploadTask.ProcessUpload();
            }
            finally {
                //Remove temporary files
                try {
                    // Each delete has its own catch that only logs a warning. A cleanup failure
                    // therefore neither skips the other delete nor replaces an exception thrown by
                    // the upload.
                    if (File.Exists(localSignaturePath)) File.Delete(localSignaturePath);
                }
                catch (Exception excep) {
                    Logger.Warn(excep);
                }

                try {
                    if (File.Exists(localDeltaPath)) File.Delete(localDeltaPath);
                }
                catch (Exception excep) {
                    Logger.Warn(excep);
                }
            }
        }
    }
}
