/*
 * Opens the manage-workflows window as a modal dialog over the main window for the given storage
 * items. When the dialog returns true, it sends a RefreshCurrentFolderMessage through the
 * messenger.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Autofac;
using Autofac.Core;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Commands.Workflows
{
    public class ShowManageWorkflowsCommand: ICommand
    {
        private IView _view;
        private IMessenger _messenger;
        private ILifetimeScope _resolver;


        public ShowManageWorkflowsCommand(IView view, IMessenger messenger, ILifetimeScope resolver)
        {
            _view = view;
            _messenger = messenger;
            _resolver = resolver;
        }

        
        public bool CanExecute(object parameter)
        {
            return true;
        }

        [Log]
        public void Execute(object parameter)
        {
            IList<object> storageItems;
            // A watched item is wrapped in a one-item list holding its StorageItem. Any other
            // parameter is cast, which gives null when it is not an IList<object>.
            if (parameter is WatchesItemEx watchItem)
            {
                storageItems = new List<object> {watchItem.StorageItem};
            }
            else
            {
                storageItems = parameter as IList<object>;
            }
            // The list reaches the window as its IList<object> constructor argument through an
            // Autofac TypedParameter.
            ManageWorkflowsWindow dialog = _resolver.Resolve<ManageWorkflowsWindow>(new TypedParameter(typeof(IList<object>), storageItems));
            dialog.Owner = _view.Window;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var r = dialog.ShowDialog();
            // A false or null result, such as a closed dialog, skips the refresh.
            if (r == true)
            {
                _messenger.Send(new RefreshCurrentFolderMessage());
            }
        }

        public event System.EventHandler CanExecuteChanged;
    }
}
