/*
 * Checks out the item's file on the server, copies the returned lock state and owner into the
 * local downloads database, then updates the item in the UI through messenger messages. The server
 * call blocks on its task, and any exception from it ends the task before the messages are sent.
 */
using System.Diagnostics;
using System.Windows;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class CheckOutTask : FileActivityTask
    {
        private IDriveFilesApi _driveFilesApi;

        public CheckOutTask(FileActivityItem item)
            : base(item)
        {
            // The files API comes from the shared SoapManager instance, not from the constructor.
            this._driveFilesApi = SoapManager.Instance.DriveFilesApi;
        }

        protected override void Process()
        {
            Item.ProgressPercent = 0;

            var rsi = Item.StorageItem;
            rsi.GetStorageItemPath(out var relPath, out var esPath, out var si);

            var checkedOutLock = false;
            string checkedOutBy = null;
            try
            {
                // Blocks until the server answers; a failed result, or one without file info,
                // leaves the lock false and the owner null.
                var result = _driveFilesApi.CheckOutFile(esPath, relPath).Result;
                var fi = result.Result;
                if (result.IsSuccess && fi != null)
                {
                    checkedOutLock = fi.CheckedOutLock;
                    checkedOutBy = fi.CheckOutBy;

                    //save checkout state to local database
                    var downloadsDb = LocalStore.Helpers.DbContextHelper.Instance.DownloadsDb;
                    // The local row is found by relative path; when there is none, only the UI is
                    // updated.
                    var ef = downloadsDb.FindOneFileByName(rsi.RelativePath);
                    if (ef != null)
                    {
                        downloadsDb.UpdateFile((Files)ef,
                            f =>
                            {
                                f.CheckedOutLock = fi.CheckedOutLock;
                                f.CheckedOutBy = fi.CheckOutBy;
                            });
                    }
                }
            }
            catch (SoapHandlerException)
            {
                throw;
            }

            if (!cancellationTokenSource.IsCancellationRequested)
            {
                // A cancelled task keeps its progress but still sends the messages below.
                Item.ProgressPercent = 100;
            }

            Messenger.Default.Send(new ClearOverlayCacheMessage());
            // The callback applies the values read from the server, or false and null when the
            // check-out gave none, then refreshes the overlay.
            Messenger.Default.Send(
                new UpdateStorageItemMessage(
                    Item.StorageItem,
                    item =>
                    {
                        item.CheckedOutLock = checkedOutLock;
                        item.CheckOutBy = checkedOutBy;

                        item.UpdateOverlayIcon(false);
                    })
                );
        }
    }
}
