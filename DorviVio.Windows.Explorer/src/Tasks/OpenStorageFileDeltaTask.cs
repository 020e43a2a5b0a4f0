/*
 * Opens a storage file by fetching only its changes: the download step of the open-file task is
 * overridden so the work is done by a delta sync task instead of a full download.
 */
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Tasks;
using DorviVio.Windows.Sync.Timers;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class OpenStorageFileDeltaTask : OpenStorageFileTask
    {
        public OpenStorageFileDeltaTask(FileActivityItem item, IOpenedFilesHandler openedFilesHandler, IDbContextHelper dbContextHelper,
            SyncCommonService syncCommonService, CommonService commonService, ILifetimeScope resolver, SoapManager soapManager, IDriveFilesApi driveFilesApi)
            : base(item, openedFilesHandler, dbContextHelper, syncCommonService, commonService, resolver, soapManager, driveFilesApi) { }

        /// <summary>
        /// Wraps the storage item, local path and stored ESFiles record in a sync item. It resolves
        /// a DownloadStorageFileDeltaSyncTask from the Autofac scope, passing that item as the
        /// typed constructor argument, and runs it on the calling thread. The sync item's status
        /// and progress are then read back.
        /// </summary>
        protected override void DoDownload(FileDownloadInfo fileInfo, ESFiles esFile)
        {
            var item = new FileActivitySyncItem(typeof(DownloadStorageFileDeltaSyncTask), this.Item.StorageItem);
            item.LocalPath = this.Item.LocalPath;
            item.ESFile = esFile;
            var task = _resolver.Resolve<DownloadStorageFileDeltaSyncTask>(new TypedParameter(typeof(FileActivitySyncItem), item));
            task.ProcessDownload();

            // Only a completed delta with progress at 100 marks this activity Completed; any other
            // outcome leaves its status as it was.
            if (item.Status == FileActivityStatus.Completed && item.ProgressPercent == 100)
            {
                this.Item.Status = FileActivityStatus.Completed;
            }
        }
    }
}
