/*
 * Opens the check-in window for the first item of a selection, which may hold items to check out,
 * items to check in, or both. Execute first sorts the parameter into the two lists and prefers the
 * check-out list whenever it is non-empty. The chosen first item is passed to
 * CheckInFileWindowController when Autofac resolves it. The window gets the application's main
 * view window as its owner, and the controller shows it with true.
 */
using Autofac;
using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class ShowCheckInFileWindowCommand : ICommand
    {
        private ILifetimeScope _resolver;        
        private IApplication _application;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public ShowCheckInFileWindowCommand(ILifetimeScope resolver, IApplication application, IView view)
        {
            _resolver = resolver;
            _application = application;
        }

        public void Execute(object parameter)
        {
            IList<object> _checkOutItems = null;
            IList<object> _checkInItems = null;
            // A parameter that is only an IEnumerable<object> is copied into a list; anything else
            // gives null and ends the command.
            IList<object> items = parameter as IList<object> ?? (parameter as IEnumerable<object>)?.ToList();
            if (items == null)
            {
                return;
            }

            // A list of fewer than two items is treated as one flat selection. The parameter's
            // declared element type decides whether it holds check-in items
            // (IList<CheckedOutItemEx>) or check-out items.
            if (items.Count < 2)
            {
                if(parameter is IList<CheckedOutItemEx>)
                {
                    _checkInItems = items;
                }
                else
                {
                    _checkOutItems = items;
                }
            }
            else
            {
                // With two or more elements, the first two are taken as nested lists. For example,
                // [outList, inList] gives check-out = outList and check-in = inList. An element
                // that is not a list yields null.
                _checkOutItems = items[0] as IList<object>;
                _checkInItems = items[1] as IList<object>;
            }

            if (_checkOutItems == null && _checkInItems == null)
            {
                return;
            }

            // The check-out items win when there are any; the check-in items are used only when
            // the check-out list is null or empty.
            if (_checkOutItems != null && _checkOutItems.Count > 0)
            {
                items = _checkOutItems;
            }
            else
            {
                if (_checkInItems == null || _checkInItems.Count == 0)
                {
                    return;
                }
                // Every check-in element must be a CheckedOutItemEx, or Cast throws an
                // InvalidCastException while ToList enumerates it.
                items = _checkInItems.Cast<CheckedOutItemEx>()?.ToList<object>();
            }

            // Only items[0] reaches the controller, passed as a TypedParameter of type object, so
            // the rest of the selection is not used here.
            var ctrl = _resolver.Resolve<CheckInFileWindowController>(new TypedParameter(typeof(object), items[0]));
            var wnd = ctrl.CreateWindow();
            _application.DispatchToView((v) =>
            {
                wnd.Owner = v.Window;
            });
            ctrl.ShowWindow(true);
        }
    }
}
