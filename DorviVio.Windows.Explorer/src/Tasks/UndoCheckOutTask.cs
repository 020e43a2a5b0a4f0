/*
 * Undoes a check-out on the server and mirrors the returned lock and owner locally. It follows the
 * same pattern as check-in but takes its API, database, root path and sync service from shared
 * singletons rather than from the constructor. The local file record is updated only when the
 * item's sync options report it as synced. Error codes -831 and -830 are swallowed. The
 * overlay-cache and storage-item messages are always sent with the final lock and owner values.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class UndoCheckOutTask : FileActivityTask
    {
        private IDriveFilesApi _driveFilesApi;

        public UndoCheckOutTask(FileActivityItem item) : base(item)
        {
            // The API is fixed when the task is constructed, not looked up when it runs.
            _driveFilesApi = SoapManager.Instance.DriveFilesApi;
        }

        protected override void Process()
        {
            Item.ProgressPercent = 0;

            var storageItem = Item.StorageItem;

            storageItem.GetStorageItemPath(out string relPath, out string storageName, out StorageInfo _);

            // Unlocked with no owner is what the UI receives if the call fails with a swallowed
            // code or returns nothing.
            bool checkedOutLock = false;
            string checkedOutBy = null;
            try
            {
                // Reading .Result blocks and wraps failures in an AggregateException, which the
                // second catch handles.
                var soapResult = _driveFilesApi.UndoCheckOutFile(storageName, relPath).Result;
                if (soapResult.IsSuccess && soapResult.Result != null)
                {
                    checkedOutLock = soapResult.Result.CheckedOutLock;
                    checkedOutBy = soapResult.Result.CheckOutBy;
                    long serverTime = soapResult.Result.ServerTime;
                    long serverSize = soapResult.Result.ServerSize;

                    var dbCtxHelper = DbContextHelper.Instance;
                    var dFiles = dbCtxHelper.DownloadsDb;
                    // Unlike in check-in, the record is updated only when IsSynced is true.
                    var so = dFiles.FindOneSyncOptionsIsSyncedByUrl(storageItem.FileUrl, true);
                    if (so.IsSynced)
                    {
                        // update record for this file, but don't mark for sync. Incase of changes on server,
                        // please let the user decide when he wants to upload the file

                        bool isChanging = false;
                        var dFile = dFiles.FindOneFileByName(storageItem.RelativePath);
                        if (dFile != null)
                        {
                            // Only the lock and owner change, so the record is not marked for
                            // sync.
                            dFiles.UpdateFile((Files)dFile, f =>
                            {
                                f.CheckedOutLock = checkedOutLock;
                                f.CheckedOutBy = checkedOutBy;
                            });

                            FileInfo fi = new FileInfo(Path.Combine(CommonService.Instance.RootPath, storageItem.RelativePath));
                            isChanging = SyncCommonService.Instance.CheckLocalChangingInLSI(storageItem.RelativePath, fi, dFile) ||
                                SyncCommonService.Instance.CheckServerChangingInLSI(storageItem.RelativePath, serverSize, serverTime, dFile);
                        }
                    }
                }
            }
            catch (SoapHandlerException shex)
            {
                if (!handleApiError(shex))
                {
                    throw;
                }
            }
            catch (AggregateException ex)
            {
                // Any inner exception that is not one of the two handled codes ends up in a new
                // AggregateException thrown by Handle.
                ex.Handle((_ex) => _ex is SoapHandlerException shex && handleApiError(shex));
            }

            if (!cancellationTokenSource.IsCancellationRequested)
            {
                Item.ProgressPercent = 100;
            }

            // Sent regardless of success, swallowed error or cancellation.
            Messenger.Default.Send(new ClearOverlayCacheMessage());
            Messenger.Default.Send(new UpdateStorageItemMessage(Item.StorageItem, item =>
            {
                item.CheckedOutLock = checkedOutLock;
                item.CheckOutBy = checkedOutBy;
                item.UpdateOverlayIcon(false);
            }));
        }

        /// <summary>
        /// The same two error codes as in check-in are treated as non-fatal.
        /// </summary>
        private bool handleApiError(SoapHandlerException shex)
        {
            return shex.ErrorCode == -831 ||
                shex.ErrorCode == -830;
        }
    }
}
