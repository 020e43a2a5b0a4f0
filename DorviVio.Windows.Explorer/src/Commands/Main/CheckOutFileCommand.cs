/*
 * Checks out the selected files on the server and records the resulting lock in two places: the
 * downloads database and the item shown on screen. Each file goes through a blocking API call on a
 * thread-pool task, and the outcome comes back through locals captured by that task. A synchronous
 * dispatcher call then applies the outcome on the UI thread before the next file starts. On
 * success a folder refresh message is sent; on failure the server's error text is shown in a
 * message box.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Messages;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using NLog;

using _ViewModel = DorviVio.Windows.Explorer.ViewModel.Main;
using _FileActivity = DorviVio.Windows.FileActivity.ViewModel.Main;
using _SoapResult = DorviVio.Windows.Common.SoapResults;

using _Interface = DorviVio.Windows.Explorer.Interfaces;

using System.Windows.Threading;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Windows.Explorer.Messages;
using _Data = DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class CheckOutFileCommand : WaitableViewModelCommand
    {
        #region Fields

        /// <summary>
        /// Used to apply each file's outcome to the bound item on the UI thread, after the worker
        /// task has finished.
        /// </summary>
        private Dispatcher _dispatcher;
        private IDriveFilesApi _driveFilesApi;
        private IDbContextHelper _dbContextHelper;
        private IMessenger _messenger;
        private static Logger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Constructor
        public CheckOutFileCommand(Dispatcher dispatcher, IDriveFilesApi driveFilesApi, IDbContextHelper dbContextHelper, IMessenger messenger, _Interface.IWaitableViewModel filesWaitable) : base(filesWaitable)
        {
            _dispatcher = dispatcher;
            _driveFilesApi = driveFilesApi;
            _dbContextHelper = dbContextHelper;
            _messenger = messenger;
        }
        #endregion

        /// <summary>
        /// Checks out each selected file on the server, one at a time, then records the lock in the
        /// local store and on the shown item; a failure is shown and the next file is tried.
        /// </summary>
        public override async Task ExecuteAsync(object parameter)
        {
            // Folders are dropped here, so a selection made only of folders does nothing.
            var files = StorageItemsOf(parameter).Where(i => !i.IsFolder).ToList();

            foreach (var fileItem in files)
            {
                // Both are set inside the worker lambda and read after the await; a fresh pair per
                // file keeps one file's failure from carrying over to the next.
                bool success = false;
                string errorMessage = null;

                _Data.ESFileInfo fileInfo = await Task.Run(() =>
                {
                    _Data.ESFileInfo fi = null;
                    try
                    {
                        var rootItem = fileItem.Root;
                        // Both .Result accesses block until the server answers, which is why this
                        // runs under Task.Run rather than on the UI thread; a faulted call throws
                        // an AggregateException wrapping the original error.
                        fi = _driveFilesApi.CheckOutFile(rootItem?.Title, fileItem.FileUrl).Result.Result;

                        // The lock is recorded for a file the local store knows.
                        var fileDb = _dbContextHelper.DownloadsDb();
                        // The local record is found by relative path; with no database or no
                        // match, the server checkout alone still counts as success.
                        var localFile = fileDb?.FindOneFileByName(fileItem.RelativePath);
                        if (localFile != null)
                        {
                            fileDb.UpdateFile((Files)localFile, f =>
                            {
                                // A null result leaves the record unlocked with no owner.
                                f.CheckedOutLock = fi?.CheckedOutLock ?? false;
                                f.CheckedOutBy = fi?.CheckOutBy;
                            });
                        }

                        success = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "CheckOut failed.");
                        // A direct SoapHandlerException gives its ErrorMessage; otherwise a
                        // SoapHandlerException one level down (as from .Result) gives its
                        // ErrorMessage, falling back to the exception's own message.
                        errorMessage = ex is SoapHandlerException shex ? shex.ErrorMessage : (ex.InnerException as SoapHandlerException)?.ErrorMessage ?? ex.Message;
                    }

                    return fi;
                });

                // Invoke is synchronous, so the loop does not move on to the next file until this
                // UI work returns.
                _dispatcher.Invoke(() =>
                {
                    if (success)
                    {
                        fileItem.CheckedOutLock = fileInfo?.CheckedOutLock ?? false;
                        fileItem.CheckOutBy = fileInfo?.CheckOutBy;
                        fileItem.UpdateOverlayIcon(false);
                        // Sent once per file checked out, so the current folder view reloads with
                        // the new lock.
                        _messenger.Send(new RefreshCurrentFolderMessage());
                    }
                    else
                    {
                        View?.ShowMessageBox(errorMessage, fileItem.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                    }
                });
            }
        }
    }
}
