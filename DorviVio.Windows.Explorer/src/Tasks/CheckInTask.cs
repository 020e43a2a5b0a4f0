/*
 * Checks a file in on the server and mirrors the resulting check-out state locally. It takes the
 * notes and the keep-checked-out flag from the item's CheckInParameters. A successful call writes
 * the server's lock and owner into the downloads database and clears CheckedOutByOpen on a
 * matching sync-options entry. Error codes -831 and -830 are swallowed and any other error is
 * rethrown. Whatever the outcome, two messages then clear the overlay cache and push the final
 * lock and owner values onto the storage item.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using GalaSoft.MvvmLight.Messaging;
using System;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class CheckInTask : FileActivityTask
    {
        private IDbContextHelper _dbContextHelper;
        private IDriveFilesApi _driveFilesApi;

        public CheckInTask(FileActivityItem item, IDbContextHelper dbContextHelper, IDriveFilesApi driveFilesApi) : base(item)
        {
            _dbContextHelper = dbContextHelper;
            _driveFilesApi = driveFilesApi;
        }

        protected override void Process()
        {
            // Reset at the start and raised to 100 at the end, with no steps in between.
            Item.ProgressPercent = 0;

            var storageItem = Item.StorageItem;

            // The API addresses a file by storage name plus a path inside that storage, and the
            // StorageInfo output is not needed here.
            storageItem.GetStorageItemPath(out string relPath, out string storageName, out StorageInfo _);

            // The `as` cast gives null when the parameters are missing or of another type. The
            // fallbacks then check in with empty notes and RetainCheckOut false.
            CheckInParameters cip = Item.Parameters as CheckInParameters;
            string notes = cip?.Notes ?? "";
            bool retainCheckOut = cip?.RetainCheckOut ?? false;

            // These defaults (unlocked, no owner) are what the UI update at the end applies if the
            // call fails with a swallowed code or returns no file info.
            bool checkedOutLock = false;
            string checkedOutBy = null;
            try
            {
                // Reading .Result blocks until the call finishes and wraps its exceptions in an
                // AggregateException, which is why there is a second catch below.
                var soapResult = _driveFilesApi.CheckInFile(storageName, relPath, notes, retainCheckOut).Result;
                var fi = soapResult.Result;
                // A success with a null Result skips the database updates, but the UI still gets
                // the default values.
                if (soapResult.IsSuccess && fi != null)
                {
                    checkedOutLock = fi.CheckedOutLock;
                    checkedOutBy = fi.CheckOutBy;

                    // If DownloadsDb returns null, only the UI message reflects the new state.
                    var dFiles = _dbContextHelper.DownloadsDb();
                    if (dFiles != null)
                    {
                        // update record for this file, but don't mark for sync. Incase of changes on server,
                        // please let the user decide when he wants to upload the file
                        var dFile = dFiles.FindOneFileByName(Item.StorageItem.RelativePath);
                        if (dFile != null)
                        {
                            // Only the two check-out fields change, so the record's sync state
                            // stays untouched.
                            dFiles.UpdateFile((Files)dFile, f =>
                            {
                                f.CheckedOutLock = fi.CheckedOutLock;
                                f.CheckedOutBy = fi.CheckOutBy;
                            });
                        }

                        // The sync options are looked up by file URL, whereas the file record
                        // above was found by relative path.
                        var so = dFiles.FindOneSyncOptionsIsSyncedByUrl(Item.StorageItem.FileUrl, false);
                        if (so.IsMatched)
                        {
                            dFiles.UpdateSyncOptions(so, dso =>
                            {
                                dso.CheckedOutByOpen = false;
                            });
                        }
                    }
                }
            }
            catch (SoapHandlerException shex)
            {
                // Only the two codes in handleApiError are absorbed. `throw;` rethrows the
                // original exception with its stack.
                if (!handleApiError(shex))
                {
                    throw;
                }
            }
            catch (AggregateException ex)
            {
                // Handle runs the predicate on each inner exception. If any returns false, a new
                // AggregateException holding the unhandled ones is thrown.
                ex.Handle((_ex) => _ex is SoapHandlerException shex && handleApiError(shex));
            }

            // A cancelled task leaves the progress at 0.
            if (!cancellationTokenSource.IsCancellationRequested)
            {
                Item.ProgressPercent = 100;
            }

            // Both messages are sent on success, on a swallowed error and on cancellation alike.
            Messenger.Default.Send(new ClearOverlayCacheMessage());
            Messenger.Default.Send(new UpdateStorageItemMessage(Item.StorageItem, item =>
            {
                item.CheckedOutLock = checkedOutLock;
                item.CheckOutBy = checkedOutBy;
                item.UpdateOverlayIcon(false);
            }));
        }

        /// <summary>
        /// Error codes treated as non-fatal for a check-in; the task then completes with unlocked
        /// defaults.
        /// </summary>
        private bool handleApiError(SoapHandlerException shex)
        {
            return shex.ErrorCode == -831 || 
                shex.ErrorCode == -830;
        }
    }

}
