/*
 * Sets up the debug settings view-model and changes the home folder path. The constructor seeds
 * the editable fields from the current log level, default browser, download thread settings and
 * file-activity task limit, then stores the injected services and wires the four commands to their
 * handlers. Initialize runs last, after those assignments. ChangeHomeFolderPath runs a cancellable
 * progress window and updates HomeFolderPath only when the progress task reports success. Any
 * error is shown in a message box and logged.
 */
using System;
using System.Windows.Input;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.Preview.Modules.PreviewDocument.Utils;
using DorviVio.Windows.Sync.Interfaces;
using GalsaRio.Common.Wpf.Utils;
using GalsaRio.Log;
using Microsoft.Win32;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using Telerik.Windows.Controls;
using DorviVio.Windows.Common.EsUpdates;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    public partial class DebugUCState
    {
        public DebugUCState(IView view, IFileActivityHandler fileActivityHandler, IUpdatesApi updatesApi)
        {
            logLevel = LoggerLevel.Normal;
            var proxy = DorviVio.Windows.Preview.Modules.PreviewDocument.Utils.BrowsersList.DefaultBrowser;
            defaultBrowserName = proxy.Key;
            downloadThreads = DownloadTask.DownloadThreads;
            downloadMinSize = DownloadTask.DownloadThreadsMinSize;
            fileActivityThreadsNo = App.Instance.FileActivityHandler.MaxTasks;
            _view = view;
            _fileActivityHandler = fileActivityHandler;
            _updatesApi = updatesApi;
            // The key state is read once, here, so Left Shift, Left Ctrl and Left Alt must all be
            // held while the view-model is created. Releasing or pressing them later has no
            // effect.
            IsDeveloperMode = Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt);
            CancelCommand = new DelegateCommand(Cancel);
            SaveCommand = new DelegateCommand(Save);
            BrowseCommand = new DelegateCommand(Browse);
            StartBackupNowCommand = new DelegateCommand(StartBackupNow);
            Initialize();
        }

        /// <summary>
        /// Because the method is async void, exceptions cannot reach the caller, so this catch is
        /// the only place failures are reported.
        /// </summary>
        private async void ChangeHomeFolderPath(string finalPath)
        {
            try
            {
                if (string.IsNullOrEmpty(finalPath))
                {
                    // Throwing sends an empty path through the same message box and logging as any
                    // other failure.
                    throw new Exception(sStringNoHomeFolder);
                }

                GalsaRio.Common.Wpf.Utils.ProgressWindow progressWindow = new GalsaRio.Common.Wpf.Utils.ProgressWindow();
                progressWindow.SetProgressMode(true);
                progressWindow.SetCancellable(true);
                progressWindow.UpdateProgressBar(1, 0);
                // finalPath is handed to ChangeHomeFolderPathProgressTask through the UI
                // dispatcher. A false result leaves HomeFolderPath unchanged.
                if (await progressWindow.StartProgressTask("", System.Windows.Application.Current.Dispatcher, finalPath, null, ChangeHomeFolderPathProgressTask, null))
                {
                    // finalPath was already checked as non-empty, so this always assigns
                    // finalPath.
                    HomeFolderPath = !string.IsNullOrEmpty(finalPath) ? finalPath : HomeFolderPath;
                }
            }
            catch (Exception e)
            {
                var str = ExceptionUtil.GetExceptionMessage(e);
                _view.ShowMessageBox(str, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Logger.Error(e);
            }
        }
    }
}
