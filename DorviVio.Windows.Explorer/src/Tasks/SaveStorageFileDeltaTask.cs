/*
 * Saves a storage file by uploading only its changes. The constructor builds a Files record for
 * the item and resolves a delta upload sync task around it. DoUpload runs that task in place of
 * the base upload, while the check-in handling of SaveStorageFileTask.Process still applies around
 * it.
 */
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Tasks.Local;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class SaveStorageFileDeltaTask : SaveStorageFileTask
    {
        private UploadStorageFileDeltaSyncTask _uploadTask;
        
        public SaveStorageFileDeltaTask(FileActivityItem item, IApplication application, IDbContextHelper dbContextHelper, StorageSoapHandler storageSoapHandler,
            CommonService commonService, SoapManager soapManager, IDriveFilesApi driveFilesApi, ILifetimeScope resolver, IMessenger messenger)
            :base(item, application, dbContextHelper, commonService, storageSoapHandler, soapManager, driveFilesApi, messenger)
        {
            // The server URL comes from the site settings matched by the item's relative path. The
            // last-modified time is stored as a Unix timestamp of the item's UTC modified time.
            var storageSetting = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(item.StorageItem.RelativePath);
            var ef = new Files
            {
                FileName = item.StorageItem.Title,
                FileURL = storageSetting.GetServerPath(item.StorageItem.RelativePath, false),
                IsFolder = false,
                Name = item.StorageItem.RelativePath,
                ServerLMT = DateTimeUtil.DateTimeToUnixTimestamp(item.StorageItem.Modified.ToUniversalTime()),
                ServerSize = item.StorageItem.Size,
                CheckedOutBy = item.StorageItem.CheckOutBy,
                CheckedOutLock = item.StorageItem.CheckedOutLock
            };

            FileActivitySyncItem syncItem = new FileActivitySyncItem(typeof(UploadStorageFileDeltaSyncTask), item.StorageItem);
            syncItem.LocalPath = Item.LocalPath;
            syncItem.ESFile = ef;
            // Autofac takes the sync item from the TypedParameter; the upload task's other
            // constructor arguments come from the scope.
            this._uploadTask = resolver.Resolve<UploadStorageFileDeltaSyncTask>(
                new TypedParameter(typeof(DorviVio.Windows.Sync.Timers.FileActivitySyncItem), syncItem));
        }

        protected override void DoUpload()
        {
            // Exceptions from the delta upload go up to Process, where only
            // SameFileContentException is handled.
            _uploadTask.ProcessUpload();
        }
    }
}
