/*
 * Opens the file-watch dialog as a modal child of the current view's window. Execute accepts
 * either a list of objects, which is passed through, or a WatchesItemEx, whose StorageItem is
 * wrapped in a new one-element list. It then resolves FileWatchWindow from the Autofac scope,
 * supplying that list as its IList<object> constructor argument.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.Windows;
using GalsaRio.PostSharp.Aspects;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.Commands.FileWatch
{
    public class ShowFileWatchCommand: ICommand
    {
        private IView _view;
        private IMessenger _messenger;
        private ILifetimeScope _resolver;

        public ShowFileWatchCommand(IView view, IMessenger messenger, ILifetimeScope resolver)
        {
            _view = view;
            _messenger = messenger;
            _resolver = resolver;
        }
        
        #region Implementation of ICommand

        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object? parameter)
        {
            return true;
        }

        [ExceptionLogging]
        public void Execute(object? parameter)
        {
            // Any parameter that is neither a list of objects nor a WatchesItemEx leaves paras
            // null, and null is then passed to the window.
            var paras = parameter as IList<object>;
            if (parameter is WatchesItemEx watchesItem)
            {
                paras = new List<object>();
                paras.Add(watchesItem.StorageItem);
            }
            var window = _resolver.Resolve<FileWatchWindow>(new TypedParameter(typeof(IList<object>),
                paras));
            window.Owner = _view.Window;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog blocks until the window is closed.
            window.ShowDialog();
        }

        #endregion
    }
}
