/*
 * Handles a remote conflict by running an upload of the local copy. The constructor resolves an
 * UploadStorageFileSyncTask from the Autofac scope for the same sync item. ProcessSyncFile then
 * hands the work to that task's public ProcessUpload.
 */
#region

using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.ViewModel.Sync;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using DorviVio.Windows.Sync.Timers;
using GalaSoft.MvvmLight.Messaging;
using Autofac;
using FilesInProgressUtil = DorviVio.Windows.Common.Utils.FilesInProgressUtil;

#endregion

namespace DorviVio.Windows.Sync.Tasks.Remote
{
    public class ConflictFileSyncTask : RemoteFileSyncTask
    {
        private UploadStorageFileSyncTask uploadTask;

        public ConflictFileSyncTask(FileActivitySyncItem item,
            CommonService commonService,
            IDriveFilesApi driveFilesApi,
            IFileActivityHandler fileActivityHandler,
            IDbContextHelper dbContextHelper,
            IMessenger messenger,
            ILifetimeScope resolver) : base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper,
            messenger)
        {
            // The TypedParameter passes this task's own SyncItem into the resolved task's
            // constructor, so both tasks work on the same item and its parameters.
            this.uploadTask = resolver.Resolve<UploadStorageFileSyncTask>(new TypedParameter(SyncItem.GetType(), SyncItem));
        }

        /// <summary>
        /// The ESFile and database arguments are ignored, because the public ProcessUpload uses
        /// SyncItem.ESFile. It also skips PostProcessUpload, so a Failed upload status is not
        /// raised as an exception and no SyncOptions row is written. The result is SUCCESS unless
        /// the upload throws.
        /// </summary>
        protected override FileProcessResult ProcessSyncFile(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            uploadTask.ProcessUpload();
            return FileProcessResult.SUCCESS;
        }
    }
}
