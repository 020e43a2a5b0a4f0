using Autofac;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Desktop.UI.Core;
using GalsaRio.PostSharp.Aspects;
using GalsaRio.PostSharp.Aspects.Nlog;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    /// <summary>
    /// Opens a browser window at a folder or address, or with ShowExisting set, brings the first
    /// open MainWindow forward and navigates it instead.
    /// </summary>
    [NlogLogger(DefaultLogLevel = LogLevel.Debug)]
    [SecurityFatalPostSharpToNlog]
    public class NewMainWindowCommand : ICommand
    {
        private ILifetimeScope _iocScope;

        public NewMainWindowCommand(ILifetimeScope iocScope)
        {
            _iocScope = iocScope;
        }

        public event EventHandler CanExecuteChanged;

        // This should default to False, when true we will attempt to find an existing window
        public bool ShowExisting { get; set; }
        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// The parameter is either a folder or an address string; anything else leaves both null,
        /// so a new window is resolved with a null string.
        /// </summary>
        public void Execute(object parameter)
        {
            string filename = parameter as string;
            FolderItem folder = parameter as FolderItem;

            // The window found, if null after the loop then we need to open a new one.
            MainWindow fw = null;

            // Are we searching for an existing window?
            if (ShowExisting)
            {
                // Loop through the current open windows
                foreach (var w in Application.Current.Windows)
                {
                    // Check if we're dealing with the correct window
                    if (w is MainWindow)
                    {
                        // Save for casting
                        fw = w as MainWindow;

                        // Found a window, leave the loop
                        if (fw != null)
                        {
                            // bring it to user view
                            fw.BringToUser();

                            // Get the window viewmodel
                            var vm = fw.DataContext as MainWindowState;

                            // Check if we have a folder
                            if (folder != null)
                            {
                                // We just go to the item in the window, focus on it
                                vm.NavigateToItem(folder, folder.Root, null);
                            }
                            else if (filename != null)
                                vm.OpenBreadcrumbFromCommandLineAsync(filename);
                        }
                        // Only the first MainWindow found is reused; any others are never
                        // considered.
                        break;
                    }
                }
            }

            // this comes afterwards, as we MIGHT be checking an existing window..
            if (fw == null && DorviVio.Windows.Explorer.App.Instance.FileActivityHandler != null)
            {
                // Get the helper wwindow controleller
                MainWindowController mwc;

                // Check which parameter we have
                if (folder != null)
                    mwc = _iocScope.Resolve<MainWindowController>(new TypedParameter(typeof(FolderItem), folder));
                else
                    mwc = _iocScope.Resolve<MainWindowController>(new TypedParameter(typeof(string), filename));

                // Attempt to open the window for this api connection
                mwc.CreateWindow();
                // A window is opened only when no existing one was reused and the file activity
                // handler is set; otherwise the command does nothing.
                mwc.ShowWindow();
            }
        }
    }
}
