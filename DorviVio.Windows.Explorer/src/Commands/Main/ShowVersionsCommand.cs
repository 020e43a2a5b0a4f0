/*
 * Opens the file versions window for a storage item. The window controller is resolved from the
 * Autofac scope, given the file and the main window state. The window is owned by the view's
 * window before it is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using Autofac;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class ShowVersionsCommand : ICommand
    {

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The scope resolves each new controller, and the application gives access to the view.
        /// </summary>
        public ShowVersionsCommand(ILifetimeScope iocScope, IApplication application)
        {
            _iocScope = iocScope;
            _application = application;
        }


        #region Variables

        private readonly ILifetimeScope _iocScope;

        private readonly IApplication _application;
        #endregion

        #region ICommand Members

        public void Execute(object parameter)
        {
            // The file comes first in the list passed (as the app's ShowFileVersionsMessage hands it
            // over); the state of the main window shown, if any, is the versions window's parent.
            var file = (parameter as IList<object>)?.FirstOrDefault() as StorageItem;
            IMainWindowState parent = null;
            // Parent stays null when the view has no window or the window's DataContext is not an
            // IMainWindowState.
            _application.DispatchToView(v => parent = v.Window?.DataContext as IMainWindowState);
            // The file is null unless the parameter is a list whose first entry is a StorageItem.
            var window = _iocScope.Resolve<FileVersionsWindowController>(new TypedParameter(typeof(StorageItem), file),
                new TypedParameter(typeof(IMainWindowState), parent));
            var wnd = window.CreateWindow();

            _application.DispatchToView(v =>
            {
                // The owner is set on the view's dispatcher, after the window has been created and
                // before it is shown.
                wnd.Owner = v.Window;
            });

            window.ShowWindow(true);
        }
        #endregion
    }
}
