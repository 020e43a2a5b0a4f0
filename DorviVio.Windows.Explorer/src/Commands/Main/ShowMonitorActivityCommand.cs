/*
 * Opens the monitor-activity window for a watched item. Autofac resolves
 * MonitorActivityWindowController with that item, the main view's window becomes the owner, and
 * the controller shows it with true.
 */
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.FileActivity.Interfaces;
using GalsaRio.Log;
using NLog;
using System;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class ShowMonitorActivityCommand : ICommand
    {
        private ILifetimeScope _iocScope;
        private IApplication _application;
        /// <summary>
        /// Overwritten on every Execute; it only holds the most recent parameter.
        /// </summary>
        private WatchesItemEx _selectedItem;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public ShowMonitorActivityCommand(ILifetimeScope iocScope, IApplication application)
        {
            _iocScope = iocScope;
            _application = application;
        }

        public void Execute(object parameter)
        {
            // A parameter that is not a WatchesItemEx becomes null, and that null is still passed
            // to the controller below.
            _selectedItem = parameter as WatchesItemEx;

            // The TypedParameter gives the item to the controller's constructor parameter of type
            // WatchesItemEx.
            var ctrl = _iocScope.Resolve<MonitorActivityWindowController>(new TypedParameter(typeof(WatchesItemEx), _selectedItem));
            var wnd = ctrl.CreateWindow();
            _application.DispatchToView((v) =>
            {
                wnd.Owner = v.Window;
            });
            ctrl.ShowWindow(true);
        }
    }
}
