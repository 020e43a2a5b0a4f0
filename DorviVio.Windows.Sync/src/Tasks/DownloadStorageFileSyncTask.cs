/*
 * Downloads one server file as a sync step. The base class's queue handler calls ProcessSyncFile,
 * which runs an inner DownloadStorageFileTask over the same item and then checks how it ended. A
 * failed download is turned into a FileActivityException, which the base handler records on the
 * ESFiles entry before rethrowing. On success, the server modification and creation times are
 * stamped onto the local file, and the file's resulting write time and length are copied back onto
 * the entry for the base class to persist. Cancel stops both this task and the inner download.
 */
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tasks.Remote;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.Sync;
using DorviVio.Windows.Common;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using System.IO;

namespace DorviVio.Windows.Sync.Tasks
{
    public class DownloadStorageFileSyncTask: RemoteFileSyncTask
    {
        protected DownloadStorageFileTask DownloadTask { get; set; }

        public DownloadStorageFileSyncTask(FileActivitySyncItem item, CommonService commonService, StorageSoapHandler storageSoap, IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper, IMessenger messenger, SoapManager soapManager) : base(item, commonService, storageSoap, fileActivityHandler, dbContextHelper, messenger)
        {
            // The inner task shares Item with this task, so the Status and Error it sets during
            // the download are what PostProcessDownload reads afterwards.
            DownloadTask = new DownloadStorageFileTask(Item, dbContextHelper, CommonService, soapManager);
        }

        protected override FileProcessResult ProcessSyncFile(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            ProcessDownload(ESFile);
            return PostProcessDownload(ESFile);
        }

        protected virtual void ProcessDownload(ESFiles ESFile)
        {
            DownloadTask.ProcessDownload();
        }

        protected virtual FileProcessResult PostProcessDownload(ESFiles ESFile)
        {
            // Failure is read from the shared item's status rather than caught from
            // ProcessDownload. Throwing here sends it to the base handler's catch, which marks the
            // entry as errored.
            if (DownloadTask.Item.Status == FileActivity.ViewModel.FileActivity.FileActivityStatus.Failed)
            {
                if (DownloadTask.Item.Error != null)
                {
                    // The original error is kept as the inner exception; the message is taken from
                    // it.
                    throw new FileActivityException(DownloadTask.Item.Error.Message, DownloadTask.Item.Error);
                }
                else
                {
                    throw new FileActivityException(DownloadTask.Item.ErrorMessage);
                }
            }
            else
            {
                // A cancelled run ends as an abort, so the caller neither persists the record nor
                // logs the server event, and the file is synced again later.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    throw new SyncAbortException();
                }

                string fullPath = Path.Combine(RootPath, ESFile.Name);

                // A download that reported no failure but left no file at RootPath plus the name
                // is still an error.
                if (!File.Exists(fullPath))
                {
                    throw new FileNotFoundException(null, fullPath);
                }

                var LMT = ESFile.ServerLMT;
                var CreationTime = ESFile.ServerCreationTime;

                // Times are applied first so that the write time read back below is the value the
                // file system actually stored.
                FSUtil.SetTime(fullPath, LMT, CreationTime, true);
                var info = new FileInfo(fullPath);

                ESFile.LocalLMT = info.LastWriteTimeUtc;
                ESFile.LocalSize = info.Length;

                Logger.LogI("Real LMT - {0}, LastModeTime - {1}, LocalSize - {2}", fullPath, info.LastWriteTimeUtc, info.Length);
                return FileProcessResult.SUCCESS;
            }
        }

        public override void Cancel()
        {
            base.Cancel();
            // base.Cancel runs first, then the inner task is asked to stop, so a transfer under
            // way in ProcessDownload is cancelled too.
            DownloadTask.Cancel();
        }

    }
}
