using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.Windows;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Commands.Workflows
{
    public class ShowReviewShareRequestsCommand : ICommand
    {
        private IView _view;
        private IMessenger _messenger;
        private ILifetimeScope _resolver;

        /// <summary>
        /// The CanExecute event is never raised.  As a result buttons bound to
        /// this command are always enabled.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public ShowReviewShareRequestsCommand(IView view, IMessenger messenger, ILifetimeScope resolver)
        {
            _view = view;
            _messenger = messenger;
            _resolver = resolver;
        }

        /// <summary>
        /// Determines if the command can be executed.  Will always return True.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Shows the Review Share Requests Dialog
        /// </summary>
        /// <param name="parameter">Parameter must be a collection of storage items or a <see cref="WatchesItemEx"/></param>
        [Log]
        public void Execute(object parameter)
        {
            // The parameter is either a list of storage items or a WatchesItemEx; for anything
            // else both are null and the window gets a null list.
            IList<object> storageItems = parameter as IList<object>;
            WatchesItemEx watchesItemEx = parameter as WatchesItemEx;

            // If this is an existing FR item then pass in a collection of storage items owned by that FR. 
            // Otherwise, just use what was passed to us - which better be a list of storage items. 

            if (watchesItemEx != null)
            {
                // A WatchesItemEx is replaced by a one-item list holding its storage item.
                storageItems = new List<object>();
                storageItems.Add(watchesItemEx.StorageItem);
            }

            ReviewShareRequestsWindow win = _resolver.Resolve<ReviewShareRequestsWindow>(new TypedParameter(typeof(IList<object>), storageItems));
            win.Owner = _view.Window;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // The current folder is refreshed only when the dialog is accepted, not when it is
            // cancelled or closed.
            if (true == win.ShowDialog())
            {
                _messenger.Send(new RefreshCurrentFolderMessage());
            }
        }

    }
}
