/*
 * Renames a folder by the same server and database steps as the file rename, changing only the
 * sync task that renames it locally.
 */
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Timers;
using xs = DorviVio.Windows.Sync.Tasks.Remote;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class RenameFolderTask : RenameFileTask
    {
        public RenameFolderTask(
            RenameFileActivityItem item,
            IDbContextHelper dbContextHelper,
            ILifetimeScope resolver,
            CommonService commonService,
            IDriveFilesApi driveFilesApi)
            : base(item, dbContextHelper, resolver, commonService, driveFilesApi)
        {
        }

        /// <summary>
        /// Resolves the folder rename sync task instead, passing it the item and the rename record
        /// as its sync item.
        /// </summary>
        protected override bool RenameLocalItem(RenameFileActivityItem item, ESFiles esFile)
        {
            FileActivitySyncItem syncItem = new FileActivitySyncItem(typeof(xs.RenameFolderSyncTask), item.StorageItem);
            syncItem.ESFile = esFile;
            xs.RenameFolderSyncTask task = _resolver.Resolve<xs.RenameFolderSyncTask>(new TypedParameter(typeof(FileActivitySyncItem), syncItem));
            var result = task.DoRename();
            return result == Sync.ViewModel.Sync.FileProcessResult.SUCCESS;
        }
    }
}
