/*
 * Deletes a storage item on the server and then removes every trace of it locally. The first
 * attempt runs unconfirmed. If the server answers with a SOAP error carrying a prompt message, the
 * user is asked on the UI thread: a yes repeats the delete with confirmation, and a no requests
 * cancellation of the item. On success, the file and sync-option records for the item and
 * everything beneath it are removed and saved, the local file or folder is deleted, and synced
 * items are announced for removal from sync.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using System;
using System.IO;
using System.Windows;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class DeleteFilesTask : FileActivityTask
    {
        private static Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IDbContextHelper _dbContextHelper;
        private readonly IApplication _application;
        private readonly CommonService _commonService;
        private readonly IDriveFilesApi _driveFilesApi;
        private readonly IApiVersionProvider _apiVersionProvider;
        private DownloadsDbContext DownloadsDb { get => _dbContextHelper.DownloadsDb(); }

        public DeleteFilesTask(FileActivityItem item, IDbContextHelper dbContextHelper, IApplication application, CommonService commonService, IApiVersionProvider apiVersionProvider, IDriveFilesApi driveFilesApi) : base(item)
        {
            _dbContextHelper = dbContextHelper;
            _application = application;
            _commonService = commonService;
            _driveFilesApi = driveFilesApi;
            _apiVersionProvider = apiVersionProvider;
        }

        protected override void Process()
        {
            // A task cancelled before it starts sends nothing to the server.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            StorageItem storageItem = Item.StorageItem;

            DownloadsDbContext dFiles = DownloadsDb;

            storageItem.GetStorageItemPath(out string relPath, out string storageName);

            // Only errors whose result is a DeleteSoapResult with a non-empty PromptMessage are
            // handled here, and all others rethrow.
            Func<SoapHandlerException, bool> handleApiError = (shex) =>
            {
                if (shex.Result is DeleteSoapResult dfeRes && !string.IsNullOrEmpty(dfeRes.PromptMessage))
                {
                    bool cancel = false;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        bool confirm = false;
                        // The view callback runs before DispatchToView returns, so confirm holds
                        // the answer below.
                        _application.DispatchToView(true, storageItem, (view) =>
                        {
                            confirm = view.ShowMessageBox(dfeRes.PromptMessage, "Confirm delete", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.Yes) == MessageBoxResult.Yes;
                        });
                        if (confirm)
                        {
                            // The confirmed delete, including its local cleanup, runs inside the
                            // dispatcher call on the UI thread.
                            DeleteFileProcess(storageItem, dFiles, relPath, storageName, true);
                        }
                        else
                        {
                            cancel = true;
                        }
                    });

                    if (cancel)
                    {
                        // Cancellation is requested only after the dialog has closed.
                        Item.RequestCancel();
                    }
                    // It returns true whether the user confirmed or declined, so the original
                    // exception is absorbed in both cases.
                    return true;
                }

                return false;
            };

            try
            {
                DeleteFileProcess(storageItem, dFiles, relPath, storageName, false);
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
                ex.Handle((_ex) => _ex is SoapHandlerException shex && handleApiError(shex));
            }
        }

        private void DeleteFileProcess(StorageItem storageItem, DownloadsDbContext dFiles, string relPath, string storageName, bool confirm)
        {
            DeleteSoapResult soapResult = null;
            string rootPath = _commonService.RootPath;
            // Files always use Delete. Folders use Delete only when IsV13 holds, otherwise
            // DeleteFolder12.
            if (storageItem is FileItem || _apiVersionProvider.IsV13)
            {
                soapResult = _driveFilesApi.Delete(storageName, relPath, confirm).Result;
            }
            else
            {
                soapResult = _driveFilesApi.DeleteFolder12(storageName, relPath, confirm).Result;
            }

            bool success = soapResult.IsSuccess;

            // Guid.Empty means the server started no background operation.
            if (soapResult.BackgroundOperationId != Guid.Empty)
            {
                ProcessOperation(soapResult.BackgroundOperationId);
            }

            // A cancellation requested during the call leaves the local records and files
            // untouched even after a server-side delete.
            if (success && !cancellationTokenSource.IsCancellationRequested)
            {
                string fileUrl = storageItem.RelativePath;
                dFiles.RemoveFile(fileUrl);
                // The trailing separator keeps siblings out: clearing "Docs" removes "Docs\\a.txt"
                // but not "Docs2". File records are keyed by backslash paths, while sync options
                // use the storage's own separator.
                dFiles.RemoveFilesStartsWith(fileUrl + "\\");
                dFiles.RemoveSyncOptions(storageItem.FileUrl);

                string sep = storageItem.Root?.StorageInfo?.PathSeparator;
                // Without a known separator, only the item's own sync options are removed, not
                // those beneath it.
                if (sep != null)
                {
                    dFiles.RemoveSyncOptionsStartsWith(storageItem.FileUrl + sep);
                }

                dFiles.SaveChanges();

                string localFilePath = Path.Combine(rootPath, storageItem.RelativePath);
                // && binds tighter than ||, so this reads as (file and the file exists) or (folder
                // and the directory exists).
                if (storageItem is FileItem && File.Exists(localFilePath) || storageItem is FolderItem && Directory.Exists(localFilePath))
                {
                    WinApiProvider.DeleteFile(localFilePath);
                }

                // Synced items are announced only after the local data is gone.
                if (storageItem.IsSynced)
                {
                    Messenger.Default.Send(new RemoveFromSyncMessage(storageItem));
                }
            }
        }
    }
}
