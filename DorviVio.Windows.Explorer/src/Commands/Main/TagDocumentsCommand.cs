/*
 * Opens a modal tagging dialog, resolved from Autofac, for either a list of selected items or a
 * set of file paths. It is owned by and centred on the injected view's window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autofac;
using Autofac.Core;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.Explorer.WindowControllers;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class TagDocumentsCommand : ICommand
    {
        private IView _view = null;
        private IMessenger _messenger = null;
        private ILifetimeScope _resolver = null;

        public event EventHandler CanExecuteChanged;

        public TagDocumentsCommand(IView view, IMessenger messenger, ILifetimeScope resolver)
        {
            _view = view;
            _messenger = messenger;
            _resolver = resolver;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The parameter is tried as both shapes; whichever cast fails gives null. A
            // List<string> matches only the IEnumerable<string> cast, because IList<object> is
            // invariant.
            IList<object> items = parameter as IList<object>;
            IEnumerable<string> paths = parameter as IEnumerable<string>;
            // Each TypedParameter supplies its value, null included, to the TagDocumentsWindow
            // constructor parameter of that exact declared type.
            var wnd = _resolver.Resolve<TagDocumentsWindow>(new TypedParameter(typeof(IList<object>), items), new TypedParameter(typeof(IEnumerable<string>), paths));
            wnd.Owner = _view.Window;
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog blocks until the tagging window closes.
            wnd.ShowDialog();
        }
    }
}
