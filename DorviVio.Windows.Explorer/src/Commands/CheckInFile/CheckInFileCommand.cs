/*
 * Checks a file in on the server and copies the resulting check-out state into the local downloads
 * database and into the file item shown on screen. ExecuteAsync reads the dialog's window state
 * and runs the API call and the database update on a worker task. That task reports back through
 * the captured locals success and errorMessage. It then switches to the UI dispatcher, where it
 * either updates the item, refreshes the folder and closes the dialog, or shows the error. Any
 * parameter that is not CheckInFileWindowState is ignored.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.ViewModel.CheckInFile;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using NLog;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using GalsaRio.Common.Config;
using GalsaRio.PostSharp.Aspects;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.Commands.CheckInFile
{
    public class CheckInFileCommand : WaitableViewModelCommand
    {
        private Dispatcher _dispatcher;
        private IDriveFilesApi _driveFilesApi;
        private IDbContextHelper _dbContextHelper;
        private IMessenger _messenger;
        private static Logger Logger = LogManager.GetCurrentClassLogger();

        public CheckInFileCommand(Dispatcher dispatcher, IDriveFilesApi driveFilesApi, IDbContextHelper dbContextHelper,
            IMessenger messenger, IWaitableViewModel filesWaitable) : base(
            filesWaitable)
        {
            _dispatcher = dispatcher;
            _driveFilesApi = driveFilesApi;
            _dbContextHelper = dbContextHelper;
            _messenger = messenger;
        }
        
        /// <summary>
        /// The command is carried out only when the parameter is the check-in dialog's state;
        /// anything else returns at once without a call or a message.
        /// </summary>
        [AsyncCallStack(UseThreadTask = true)] 
        public override async Task ExecuteAsync(object parameter)
        {
            if (parameter is DorviVio.Windows.Explorer.ViewModel.CheckInFile.CheckInFileWindowState windowState)
            {
                var fileItem = windowState.FileItem;
                var comments = windowState.Comments;
                var isRetainCheckOut = windowState.IsRetainCheckOut;
                // The worker lambda writes success and errorMessage, and they are read only after
                // the await. This ordering is what makes them safe to share between the two
                // threads.
                bool success = false;
                string errorMessage = null;

                ESFileInfo? fileInfo = null;
                // Running the work inside Task.Run keeps the blocking .Result wait and the
                // database access off the dispatcher thread.
                fileInfo = await Task.Run(() =>
                {
                    ESFileInfo? fi = null;
                    try
                    {
                        var rootItem = fileItem.Root;
                        // When the item has no root, loginName is null and localRelativePath is
                        // null, so the path is taken from the file URL below.
                        string? loginName = rootItem?.Title;
                        string? localRelativePath = rootItem != null ? fileItem.RelativePath : null;
                        if (string.IsNullOrEmpty(localRelativePath))
                        {
                            //如果文件记录中没有相对目录，则根据页面地址取
                            localRelativePath =
                                SettingsBase<DorviVio.Windows.Common.Config.Configuration>
                                    .Instance.GetSiteByUrl(fileItem.FileUrl).GetLocalRelativePath(fileItem.FileUrl);
                        }

                        // A thrown error skips the database update and leaves success false, so
                        // the error is shown and the item is left unchanged.
                        var apiResult = _driveFilesApi.CheckInFile(loginName, fileItem.FileUrl,
                            comments, isRetainCheckOut).Result;
                        // Result can be null, and the code below then treats the file as not
                        // checked out and with no owner.
                        fi = apiResult.Result;

                        //更新本地数据库中文件签出/签入状态
                        var fileDb = _dbContextHelper.DownloadsDb();
                        // Without a downloads database, or when no local record matches the
                        // relative path, the local update is skipped but the check-in still counts
                        // as a success.
                        if (fileDb != null)
                        {
                            var localFile = fileDb.FindOneFileByName(localRelativePath);
                            if (localFile != null)
                            {
                                fileDb.UpdateFile((Files)localFile, f =>
                                {
                                    ((ESFiles)f).CheckedOutLock = fi?.CheckedOutLock ?? false;
                                    ((ESFiles)f).CheckedOutBy = fi?.CheckOutBy;
                                });
                            }
                        }

                        success = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "CheckIn failed.");
                        // The message is taken from a SoapHandlerException itself, or else from
                        // one wrapped as the inner exception (as an AggregateException thrown by
                        // .Result would carry it), or else from ex.Message.
                        errorMessage = ex is SoapHandlerException ? (ex as SoapHandlerException).ErrorMessage : (ex.InnerException as SoapHandlerException)?.ErrorMessage ?? ex.Message;
                    }

                    return fi;
                });

                // Invoke runs synchronously on the UI thread, because fileItem and the dialog
                // state are bound to the view.
                _dispatcher.Invoke(() =>
                {
                    if (success)
                    {
                        fileItem.CheckedOutLock = fileInfo?.CheckedOutLock ?? false;
                        fileItem.CheckOutBy = fileInfo?.CheckOutBy;
                        //强制更新图标
                        fileItem.IsSelected = false;
                        fileItem.IsSelected = true;
                        fileItem.UpdateOverlayIcon(false);
                        _messenger.Send(new RefreshCurrentFolderMessage());
                        // The dialog is closed only on success, so after a failure it stays open
                        // showing the entered comments.
                        windowState.CloseTrigger = true;
                    }
                    else
                    {
                        // When no View is attached, the failure is only logged and nothing is
                        // shown to the user.
                        View?.ShowMessageBox(errorMessage, fileItem.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                    }
                });
            }
        }
    }
}
