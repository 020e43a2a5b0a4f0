/*
 * Uploads a file by sending only a delta when a copy already exists on the server. It replaces the
 * inherited upload task with a delta variant. When the server reports a non-empty file, it
 * downloads that file's signature and builds a delta from the local file with FileDeltaHelper. It
 * then switches the item's parameters to delta-upload parameters before uploading. The signature
 * and delta files beside the local file are deleted afterwards in every case.
 */
#region

using System;
using System.IO;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Delta.Helpers;
using DorviVio.Windows.Sync.Delta.Tasks;
using DorviVio.Windows.Sync.Delta.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using FilesInProgressUtil = DorviVio.Windows.Common.Utils.FilesInProgressUtil;

#endregion

namespace DorviVio.Windows.Sync.Tasks.Remote
{
    public class UploadStorageFileDeltaSyncTask : UploadStorageFileSyncTask
    {
        private DownloadStorageFileDeltaTask _downloadSignatureTask;

        public UploadStorageFileDeltaSyncTask(FileActivitySyncItem item,
            CommonService commonService,
            StorageSoapHandler storageSoap,
            IFileActivityHandler fileActivityHandler,
            IDbContextHelper dbContextHelper,
            IMessenger messenger,
            IApplication application,
            SoapManager soapManager,
            IDriveFilesApi driveFilesApi) : base(item, commonService, storageSoap, fileActivityHandler, dbContextHelper, soapManager, driveFilesApi, messenger, application)
        {
            // This replaces the plain UploadStorageFileTask created by the base constructor, so
            // the inherited PostProcessUpload and Cancel act on the delta task. The casts throw if
            // the item is not a FileActivityItem.
            UploadTask = new UploadStorageFileDeltaTask((FileActivity.ViewModel.FileActivity.FileActivityItem)item, application, dbContextHelper, commonService, storageSoap, soapManager, driveFilesApi, messenger);
            _downloadSignatureTask = new DownloadStorageFileDeltaTask((FileActivity.ViewModel.FileActivity.FileActivityItem)item, dbContextHelper, commonService, soapManager);
        }

        protected override void ProcessUpload(ESFiles ESFile)
        {
            // The upload parameters are read before Item.Parameters is overwritten for the
            // signature download, so their flags can be carried into the delta parameters.
            var prevParams = Item.Parameters as UploadFileParameters;

            var localFile = Item.LocalPath;
            var sigFilePath = localFile + GalsaRio.Common.Constants.EXT_SIGNATURE;
            var deltaFilePath = localFile + GalsaRio.Common.Constants.EXT_DELTA;

            try
            {
                var fileInfo = UploadTask.GetServerFileInfo(Item.StorageItem.FileUrl, Item.StorageItem.Drive);
                // A missing file or a server size of 0 goes to a normal upload with the parameters
                // left unchanged.
                if (fileInfo != null && fileInfo.ServerSize > 0)
                {
                    Logger.Debug("File exist on server, processing with Delta Upload...");

                    // Call _downloadSignatureTask
                    var sigParams = new DownloadFileDeltaParameters {IsFileSignature = true };
                    // The download task reads its options from Item.Parameters, so the signature
                    // parameters must be set on the item before the call.
                    Item.Parameters = sigParams;
                    _downloadSignatureTask.ProcessDownload();

                    // The OperationId is read back from the same parameters object. If the first
                    // call set one, a second call is made with new parameters that carry that id.
                    var sigOpId = sigParams.OperationId;
                    if (sigOpId != Guid.Empty)
                    {
                        Item.Parameters = new DownloadFileDeltaParameters {IsFileSignature = true, OperationId = sigOpId};
                        _downloadSignatureTask.ProcessDownload();
                    }

                    // Without a non-empty signature the method throws, and there is no fallback to
                    // a normal upload. The finally block still cleans up.
                    if(!File.Exists(sigFilePath) || new FileInfo(sigFilePath).Length == 0)
                    {
                        throw new FileNotFoundException("Signature file not found !", sigFilePath);
                    }

                    // Generate delta
                    FileDeltaHelper.GenerateDelta(localFile, sigFilePath, deltaFilePath);

                    // An empty or missing delta also throws before any upload starts.
                    if(!File.Exists(deltaFilePath) || new FileInfo(deltaFilePath).Length == 0)
                    {
                        throw new FileNotFoundException("Delta file not found !", deltaFilePath);
                    }

                    // The delta parameters copy the flags from the earlier upload parameters and
                    // treat a null flag as false. IsFileDelta tells the upload task to send the
                    // delta.
                    Item.Parameters = new UploadFileDeltaParameters()
                    {
                        ClearCategoriesId = prevParams?.ClearCategoriesId,
                        DocTagsId = prevParams?.DocTagsId,
                        IsDeleteFilesAfterUpload = prevParams?.IsDeleteFilesAfterUpload == true,
                        IsIgnoreSameFileContentError = prevParams?.IsIgnoreSameFileContentError == true,
                        IsOverwriteConfirmationRequired = prevParams?.IsOverwriteConfirmationRequired == true,
                        IsFileDelta = true
                    };
                }
                else
                {
                    Logger.Debug("File does not exist on server, processing with Normal Upload...");
                }             

                // The same call covers both branches. Only Item.Parameters decides between a delta
                // and a full upload.
                UploadTask.ProcessUpload();
            }
            finally
            {
                // Each delete has its own try block and only logs failures. A cleanup error
                // therefore neither hides an exception from the upload nor stops the other file
                // from being removed.
                try
                {
                    if (File.Exists(sigFilePath))
                    {
                        File.Delete(sigFilePath);
                    }
                }
                catch(Exception ex)
                {
                    Logger.Warn(ex);
                }

                try
                {
                    if (File.Exists(deltaFilePath))
                    {
                        File.Delete(deltaFilePath);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex);
                }
            }
        }
    }
}
