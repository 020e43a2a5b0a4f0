/*
 * Builds a command that resolves a window controller of a given type from the Autofac scope,
 * creates its window, sets the main view's window as its owner and shows it. ShowWindowCommand
 * decides modal or modeless through IsModal. ShowModalWindowCommand only sets IsModal to true in
 * its constructor, so it behaves the same apart from that flag.
 */
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.FileActivity.Interfaces;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class ShowModalWindowCommand<TController> : ShowWindowCommand<TController> where TController : IWindowController
    {
        public ShowModalWindowCommand(ILifetimeScope iocScope, IApplication application) : base(iocScope, application)
        {
            IsModal = true;
        }
    }

    /// <summary>
    /// The command parameter is ignored; the controller type alone decides which window opens.
    /// </summary>
    public class ShowWindowCommand<TController> : ICommand where TController : IWindowController
    {
        private ILifetimeScope _iocScope;
        private IApplication _application;

        /// <summary>
        /// Passed to ShowWindow unchanged; it is false unless a subclass sets it.
        /// </summary>
        protected bool IsModal { get; set; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public ShowWindowCommand(ILifetimeScope iocScope, IApplication application)
        {
            _iocScope = iocScope;
            _application = application;
        }

        public void Execute(object parameter)
        {            
            Window wnd = null;
            
            // A new controller is resolved on every execution, so each run gets a fresh window
            // unless the scope's registration returns a shared instance.
            var ctrl = _iocScope.Resolve<TController>();
            wnd = ctrl.CreateWindow();

            _application.DispatchToView((v) =>
            {
                wnd.Owner = v.Window;
            });
            ctrl.ShowWindow(IsModal); 
        }
    }
}
