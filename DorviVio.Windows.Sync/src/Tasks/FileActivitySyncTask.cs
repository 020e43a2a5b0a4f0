/*
 * Base for sync tasks working on a FileActivitySyncItem: it captures the shared services and the
 * sync root once at construction, for subclasses to use.
 */
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;

namespace DorviVio.Windows.Sync.Tasks
{
    public abstract class FileActivitySyncTask: FileActivity.Tasks.FileActivityTask
    {
        protected CommonService CommonService { get; private set; }

        protected string RootPath { get; set; }

        protected IDriveFilesApi DriveFilesApi { get; private set; }


        protected IDbContextHelper DbContextHelper;

        protected IFileActivityHandler FileActivityHandler { get; private set; }

        /// <summary>
        /// Resolved through the helper on each access, so callers hold the result in a local for
        /// one unit of work, as RemoteFileSyncTask does.
        /// </summary>
        protected virtual DownloadsDbContext DownloadsDb => DbContextHelper.DownloadsDb();

        /// <summary>
        /// Null when Item is null or not a FileActivitySyncItem; RemoteFileSyncTask.Process returns
        /// early in that case.
        /// </summary>
        public FileActivitySyncItem SyncItem => Item as FileActivitySyncItem;


        public FileActivitySyncTask(FileActivitySyncItem item, CommonService commonService, IDriveFilesApi driveFilesApi, IFileActivityHandler fileActivityHandler, IDbContextHelper dbContextHelper): base(item)
        {
            CommonService = commonService;
            // Copied once here, so later changes to CommonService.RootPath do not reach an
            // existing task.
            RootPath = CommonService.RootPath;
            DriveFilesApi = driveFilesApi;
            FileActivityHandler = fileActivityHandler;
            DbContextHelper = dbContextHelper;
        }
    }
}
