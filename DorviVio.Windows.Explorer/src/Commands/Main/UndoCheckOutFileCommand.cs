/*
 * Reverses the check-out of files picked from a checked-out list. The undo runs on a background
 * task, one file at a time, so ExecuteAsync returns before any undo finishes. For each file, the
 * server's undo-checkout call supplies the new lock state. If the file is synced locally, its
 * database record gets the new lock fields and is checked against local and server changes, and
 * database failures there are kept as warnings without failing the undo. When it succeeds, the UI
 * item is updated through the messenger and the current folder is refreshed on the dispatcher;
 * when it fails, the error is shown in a message box.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Services;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Desktop.UI.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using NLog;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class UndoCheckOutFileCommand : WaitableFilesViewModelCommand
    {
        IDriveFilesApi _driveFilesApi;
        SyncCommonService _syncCommonService;
        IDbContextHelper _dbContextHelper;
        IMessenger _messenger;
        /// <summary>
        /// The dispatcher is needed because UndoCheckOutAsync runs off the UI thread.
        /// </summary>
        Dispatcher _dispatcher;

        public UndoCheckOutFileCommand(
            IDriveFilesApi driveFilesApi, SyncCommonService syncCommonService,
            IDbContextHelper dbContextHelper, IMessenger messenger, Dispatcher dispatcher,
            IWaitableFilesViewModel filesWaitable) : base(filesWaitable)
        {
            _driveFilesApi = driveFilesApi;
            _syncCommonService = syncCommonService;
            _dbContextHelper = dbContextHelper;
            _messenger = messenger;
            _dispatcher = dispatcher;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            IList<object> storageItems = parameter as IList<object>;
            if (storageItems == null || storageItems.Count == 0)
                return;

            // Only CheckedOutItemEx entries are used, and each is unwrapped to its StorageItem;
            // other elements are ignored.
            List<StorageItem> files = storageItems.OfType<CheckedOutItemEx>().Select(c => c.StorageItem).ToList();
            _ = Task.Run(async () =>
            {
                // Files are undone in order, and each one finishes before the next starts.
                // FilesWindow.View is used for any error dialog.
                foreach (var f in files)
                    await UndoCheckOutAsync(f, FilesWindow.View, true);
            });
        }

        async Task UndoCheckOutAsync(StorageItem storageItem, IView view, bool isFromCheckedOut)
        {
            string errorMessage = null;
            string warningMessage = null;
            bool success = false;

            // The API calls block on .Result, so they are wrapped in Task.Run to keep the calling
            // thread free.
            ESFileInfo fileInfo = await Task.Run(() =>
            {
                ESFileInfo fi = null;
                try
                {
                    // The item's Root must be a RootItem; a failed cast is caught below and
                    // reported as an undo error.
                    var driveItem = (RootItem)storageItem.Root;
                    var result = _driveFilesApi.UndoCheckOutFile(driveItem.Title, storageItem.FileUrl).Result;
                    fi = result.Result;

                    // Database work has its own try block, so a local bookkeeping failure becomes
                    // warningMessage while the server-side undo still counts as a success.
                    try
                    {
                        var db = _dbContextHelper.DownloadsDb();
                        if (db.FindOneSyncOptionsIsSyncedByUrl(storageItem.FileUrl, true).IsSynced)
                        {
                            var isChangeState = false;
                            var sourceFile = db.FindOneFileByName(storageItem.RelativePath);
                            if (sourceFile != null)
                            {
                                // The lock fields are written from the undo response before the
                                // GetFileInfo fallback runs. A null response stores no lock and a
                                // null owner.
                                db.UpdateFile((Files)sourceFile, f =>
                                {
                                    ((ESFiles)f).CheckedOutLock = fi?.CheckedOutLock == true;
                                    ((ESFiles)f).CheckedOutBy = fi?.CheckOutBy;
                                });

                                // Size and time stay 0 when both the undo response and the
                                // GetFileInfo fallback give nothing usable.
                                long serverTime = 0, serverSize = 0;
                                if (fi != null)
                                {
                                    serverTime = fi.ServerTime;
                                    serverSize = fi.ServerSize;
                                }
                                else
                                {
                                    Logger.Warn($"!!! UndoCheckOut returned NULL !!! Calling GetFileInfo");
                                    try
                                    {
                                        // fi is replaced here, so the value returned to the
                                        // caller, and used for the UI lock state, comes from
                                        // GetFileInfo when the undo response was null.
                                        fi = _driveFilesApi.GetFileInfo(driveItem.Title, storageItem.FileUrl).Result.Result;
                                        serverTime = fi.ServerTime;
                                        serverSize = fi.ServerSize;
                                    }
                                    catch (SoapHandlerException) { }
                                    catch (AggregateException aex)
                                    {
                                        // Handle rethrows any inner exception that is not a
                                        // SoapHandlerException. The inner catch then turns it into
                                        // a warning.
                                        aex.Handle(_ex => _ex is SoapHandlerException);
                                    }
                                }

                                var localFileInfo = new FileInfo(Path.Combine(CommonService.Instance.RootPath, storageItem.RelativePath));
                                // The server comparison runs only when the local check finds no
                                // change, because || short-circuits.
                                isChangeState = _syncCommonService.CheckLocalChangingInLSI(storageItem.RelativePath, localFileInfo, sourceFile)
                                    || _syncCommonService.CheckServerChangingInLSI(storageItem.RelativePath, serverSize, serverTime, sourceFile);
                            }
                        }
                    }
                    catch (Exception _ex) 
                    {
                        warningMessage = _ex.Message;
                    }
                    // success means only that the server undo returned without throwing.
                    success = true;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "CheckOut failed.");
                    // SOAP faults report their own ErrorMessage; any other exception reports its
                    // Message.
                    errorMessage = (ex is SoapHandlerException) ? (ex as SoapHandlerException).ErrorMessage : ex.Message;
                }
                return fi;
            });

            if (success)
            {
                // The UI update is sent as a message with a callback, and whoever receives it
                // applies the callback to the item.
                _messenger.Send(new UpdateStorageItemMessage(storageItem, item =>
                {
                    storageItem.CheckedOutLock = fileInfo?.CheckedOutLock == true;
                    storageItem.CheckOutBy = fileInfo?.CheckOutBy;
                    // IsSelected is set to false and then to true, so the item always goes through
                    // a selection change and ends up selected.
                    storageItem.IsSelected = false;
                    storageItem.IsSelected = true;
                    storageItem.UpdateOverlayIcon(false);
                }));
                if (isFromCheckedOut)
                    _dispatcher.Invoke(() =>
                    {
                        _messenger.Send(new RefreshCurrentFolderMessage());
                    });
            }
            else
                view.ShowMessageBox(string.Format(LocaleStrings.Instance.StringUndoCheckOutError, errorMessage),
                    storageItem.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
        }

        static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
