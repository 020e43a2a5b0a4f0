/*
 * Application exit command. If any files are still open for editing it asks the user to confirm.
 * It then shows a topmost progress window whose task logs out of the share service and shuts the
 * application down on the UI dispatcher. A failed logout is logged and does not stop the exit.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Properties;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common;
using GalsaRio.Common.Wpf.Utils;
using GalsaRio.Log;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Path = System.IO.Path;
using Task = System.Threading.Tasks.Task;

namespace DorviVio.Windows.Explorer.Commands.App
{
    public class ExitCommand : System.Windows.Input.ICommand
    {
        OpenedFilesHandler _openedFilesHandler;
        Dispatcher _uiDispatcher;
        DorviVio.Windows.Common.Soap.ShareSoapHandler _shareSoap;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public ExitCommand(OpenedFilesHandler openedFilesHandler, Dispatcher uiDispatcher, DorviVio.Windows.Common.Soap.ShareSoapHandler shareSoap)
        {
            _openedFilesHandler = openedFilesHandler;
            _uiDispatcher = uiDispatcher;
            _shareSoap = shareSoap;
        }

        public void Execute(object parameter)
        {
            // Any answer other than Yes returns without logging out, and No is the default button.
            if (_openedFilesHandler.OpenedItems.Count > 0)
                if (MessageBox.Show($"There are files opened for editing, exit {GalsaRio.Common.Constants.AppName} may cause loss of changes. Are you sure to exit ?", MessageBoxEs.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, MessageBoxOptions.ServiceNotification) != MessageBoxResult.Yes)
                    return;

            Logout();
        }

        /// <summary>
        /// async void, so Execute returns before logout and shutdown have finished.
        /// </summary>
        async void Logout()
        {
            ProgressWindow window = new ProgressWindow();
            window.SetProgressMode(true);
            window.Topmost = true;
            await window.StartProgressTask(MessageBoxEs.Title, _uiDispatcher, null, null, LogoutTask, null);
        }

        /// <summary>
        /// Runs inside the progress window started by Logout and updates its message before each
        /// stage.
        /// </summary>
        bool LogoutTask(ProgressWindow window, System.Threading.CancellationToken ct, object parameters)
        {
            window.SetMessage("Logging out, please wait...");
            try
            {
                _shareSoap.Logout();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            window.SetMessage("Exiting, please wait...");
            // Shutdown has to run on the UI thread, so it is queued on the stored dispatcher. The
            // task returns true without waiting for it.
            _ = _uiDispatcher.InvokeAsync(() =>
            {
                Application.Current.Shutdown();
            });
            return true;
        }
    }
}
