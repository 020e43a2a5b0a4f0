/*
 * Applies a remote check-out change to the local database and does not touch any file on disk.
 * ProcessSyncFile looks up the synced-file record and the conflict record by the item's name, and
 * patches whichever ones exist with the incoming ESFiles values. PostProcessSyncFile is empty, so
 * this task never adds a record.
 */
#region

using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.ViewModel.Sync;
using GalsaRio.Common;
using DorviVio.Windows.Sync.Timers;
using GalaSoft.MvvmLight.Messaging;

#endregion

namespace DorviVio.Windows.Sync.Tasks.Remote
{
    public class CheckedOutChangeSyncTask : RemoteFileSyncTask
    {
        public CheckedOutChangeSyncTask(FileActivitySyncItem item,
            CommonService commonService,
            IDriveFilesApi driveFilesApi,
            IFileActivityHandler fileActivityHandler,
            IDbContextHelper dbContextHelper,
            IMessenger messenger) : base(item, commonService, driveFilesApi, fileActivityHandler, dbContextHelper,
            messenger)
        {
        }

        /// <summary>
        /// Neither lookup creates a record. A name with no stored file and no conflict entry
        /// changes nothing, and the method still returns SUCCESS.
        /// </summary>
        protected override FileProcessResult ProcessSyncFile(ESFiles ESFile, DownloadsDbContext dFiles)
        {
            var dbFiles = dFiles.FindOneFileByName(ESFile.Name);
            if (dbFiles != null)
            {
                // The cast and the lambda update only the two check-out fields of the stored
                // record. Its server timestamps and size stay as they were.
                dFiles.UpdateFile((Files)dbFiles, file =>
                {
                    file.CheckedOutLock = ESFile.CheckedOutLock;
                    file.CheckedOutBy = ESFile.CheckedOutBy;
                });
            }

            // The conflict record also takes the server creation time, modification time and size,
            // along with the lock fields.
            var dbConfilictFile = dFiles.FindOneConflictFileByName(ESFile.Name);
            if (dbConfilictFile != null)
            {
                dFiles.UpdateConflictFile((FilesConflict)dbConfilictFile, file =>
                {
                    file.CheckedOutLock = ESFile.CheckedOutLock;
                    file.CheckedOutBy = ESFile.CheckedOutBy;
                    file.ServerCreationTime = ESFile.ServerCreationTime;
                    file.ServerLMT = ESFile.ServerLMT;
                    file.ServerSize = ESFile.ServerSize;
                });
            }

            return FileProcessResult.SUCCESS;
        }

        protected override void PostProcessSyncFile(FileProcessResult result, ESFiles ESFile, DownloadsDbContext dFiles)
        {
        }
    }
}
