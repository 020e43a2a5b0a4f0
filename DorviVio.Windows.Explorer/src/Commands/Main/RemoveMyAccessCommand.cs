/*
 * Asks the user to confirm leaving a shared folder, then runs the removal request in a
 * non-cancellable progress window and reports the outcome in a message box. Execute checks the
 * FolderItem parameter, obtains the view through DispatchToView, and hands RemoveMyAccessCall to
 * StartProgressTask together with the folder. RemoveMyAccessCall picks the storage id to send,
 * waits on the API call and turns any exception into a failed YesNoSoapResult. Only on success
 * does it queue a RefreshSharedStoragesTask item with the file activity handler.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common.Wpf.Utils;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class RemoveMyAccessCommand : PromptableCommand
    {
        private Dispatcher _dispatcher = null;
        private IFileActivityHandler _fileActivityHandler = null;
        private IManageApi _manageApi = null;

        public event EventHandler CanExecuteChanged;

        public RemoveMyAccessCommand(IApplication application, Dispatcher dispatcher, IFileActivityHandler fileActivityHandler, IManageApi manageApi) : base(application)
        {
            _dispatcher = dispatcher;
            _fileActivityHandler = fileActivityHandler;
            _manageApi = manageApi;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public override async void Execute(object parameter)
        {
            FolderItem folder = parameter as FolderItem;
            // Folders whose permissions can't be shown are ignored without any prompt.
            if (folder == null || ! folder.IsCanShowPermissions)
            {
                return;
            }

            string wndTitle = Application.FindResource("StringRemoveMyAccess").ToString();
            string msg = string.Format("Are you sure you wish to remove yourself from {0}? You will no longer be able to access it.", folder.Title);
            IView view = null;
            // The view is assigned only inside the callback; if it stays null, the command does
            // nothing.
            Application.DispatchToView(true, (IView v) => view = v);
            // No is the default button, so pressing Enter on the warning does not remove access.
            if (view != null && view.ShowMessageBox(msg, wndTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                var wnd = new ProgressWindow();
                wnd.SetProgressMode(true);
                wnd.SetCancellable(false);
                wnd.Owner = view.Window;
                string progressTitle = wndTitle;
                // RemoveMyAccessCall casts its object argument back to FolderItem to reach the
                // folder's storage info.
                SoapResult res = await wnd.StartProgressTask(progressTitle, _dispatcher, folder, null, RemoveMyAccessCall, null);
                if (res.IsSuccess)
                {
                    // The refresh is queued only after a successful removal, so the shared folder
                    // list changes only when access was actually dropped.
                    RefreshSharedStorages();
                    msg = string.Format("You have removed yourself from the {0} Shared Folder.", folder.Title);
                }
                else
                {
                    msg = string.Format("Remove access for {0} is not successful.", folder.Title);
                }
                view.ShowMessageBox(msg, wndTitle, MessageBoxButton.OK);
            }
        }

        private void RefreshSharedStorages()
        {
            _fileActivityHandler.AddToQueue(new FileActivityTimerItem(typeof(RefreshSharedStoragesTask)));
        }

        private SoapResult RemoveMyAccessCall(ProgressWindow wnd, System.Threading.CancellationToken ct, object folder)
        {
            YesNoSoapResult apiRes = null;
            try
            {
                // A v13 server takes the drive's id; an older one the shared storage's (its Id).
                var storageInfo = (folder as FolderItem).Root.StorageInfo;
                var id = SoapManager.Instance.IsV13 ? storageInfo.DriveId.ToString() : storageInfo.Id.ToString();
                // Result blocks this thread until the API task completes; a faulted task throws
                // here and is caught below.
                apiRes = _manageApi.RemoveMyAccess(id).Result;
            }
            catch (Exception e)
            {
                // Any exception becomes a failed result carrying the message and stack trace, so
                // Execute always gets a result to inspect instead of an exception.
                apiRes = new YesNoSoapResult { ErrorCode = -10000, ErrorMessage = ExceptionUtil.GetExceptionMessage(e), ErrorDetails = e.StackTrace };
            }
            return apiRes;
        }
    }
}
