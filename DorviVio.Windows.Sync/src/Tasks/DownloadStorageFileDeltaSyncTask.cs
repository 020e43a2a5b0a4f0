/*
 * Brings a local copy of a storage file up to date from a delta, using a delta download task in
 * place of the inherited one. It builds a signature of the local file and uploads it through a
 * separate upload task. It then downloads a delta for that upload, applies it to a temp file and
 * swaps the temp file in. Both tasks read the same sync item, whose Parameters are switched
 * between the steps, so the upload must finish before the download parameters are set.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Delta.Helpers;
using DorviVio.Windows.Sync.Delta.Tasks;
using DorviVio.Windows.Sync.Delta.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;

namespace DorviVio.Windows.Sync.Tasks
{
    public class DownloadStorageFileDeltaSyncTask : DownloadStorageFileSyncTask
    {
        /// <summary>
        /// Uploads the signature file; kept as a field so Cancel can reach it.
        /// </summary>
        private UploadStorageFileDeltaTask _uploadSignatureTask;

        public DownloadStorageFileDeltaSyncTask(FileActivitySyncItem item, CommonService commonService, StorageSoapHandler storageSoap, IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper, IMessenger messenger, IApplication application, SoapManager soapManager, IDriveFilesApi driveFilesApi) : base(item, commonService, storageSoap, fileActivityHandler, dbContextHelper, messenger, soapManager)
        {
            // Gives the inherited DownloadTask a delta download task, which ProcessDownload below
            // drives with delta parameters.
            DownloadTask = new DownloadStorageFileDeltaTask(item, dbContextHelper, commonService, soapManager);
            _uploadSignatureTask = new UploadStorageFileDeltaTask(item, application, dbContextHelper, commonService, storageSoap, soapManager, driveFilesApi, messenger);
        }

        /// <summary>
        /// Runs the delta update for the file of SyncItem.
        /// </summary>
        public void ProcessDownload()
        {
            ProcessDownload(SyncItem.ESFile);
        }

        protected override void ProcessDownload(ESFiles ESFile)
        {
            // A delta needs an existing local copy to diff against; without one the method throws
            // at once and downloads nothing.
            var path = Path.Combine(RootPath, ESFile.Name);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not found !", path);
            }

            // All three working files sit next to the local file, named by appending fixed
            // extensions, so the finally block can find and delete them on any exit.
            var signaturePath = path + GalsaRio.Common.Constants.EXT_SIGNATURE;
            var deltaPath = path + GalsaRio.Common.Constants.EXT_DELTA;
            var tempPath = path + GalsaRio.Common.Constants.EXT_ESTEMP;

            try
            {
                FileDeltaHelper.GenerateSignature(path, signaturePath);
                // An empty signature is treated like a missing one, since there is nothing to
                // upload.
                if (!File.Exists(signaturePath) || new FileInfo(signaturePath).Length == 0)
                {
                    throw new FileNotFoundException("Signature file not found !", signaturePath);
                }

                // The same parameters object is kept so its OperationId can be read after the
                // upload and handed to the delta download, tying the delta to this signature
                // upload.
                var signatureItem = new UploadFileDeltaParameters() { IsFileSignature = true };
                Item.Parameters = signatureItem;
                _uploadSignatureTask.ProcessUpload();

                Item.Parameters = new DownloadFileDeltaParameters() { IsFileDelta = true, OperationId = signatureItem.OperationId };
                DownloadTask.ProcessDownload();

                // The download is expected to leave the delta at deltaPath; a missing file stops
                // here, before the original is touched.
                if (!File.Exists(deltaPath))
                {
                    throw new FileNotFoundException("Delta file not found !", deltaPath);
                }

                // Writes the rebuilt file to tempPath and only reads the original, which stays
                // unchanged until the replace.
                FileDeltaHelper.ApplyDelta(path, deltaPath, tempPath);
                if (!File.Exists(tempPath))
                {
                    throw new FileNotFoundException("Temp file not found !", tempPath);
                }

                // The temp file replaces the original in one step, so a failure leaves the
                // original in place; the cleanup below deletes the temp file.
                File.Replace(tempPath, path, null);
            }
            finally
            {
                // Each delete has its own try, so one failing delete neither skips the others nor
                // replaces the exception from the main block; failures are only logged.
                try
                {
                    if (File.Exists(signaturePath))
                    {
                        File.Delete(signaturePath);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex);
                }

                try
                {
                    if (File.Exists(deltaPath))
                    {
                        File.Delete(deltaPath);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex);
                }

                try
                {
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex);
                }
            }
        }

        /// <summary>
        /// Cancels the base task's work first, then the signature upload, which only this class
        /// holds.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            _uploadSignatureTask.Cancel();
        }
    }
}
