/*
 * Controls the check-in window for one item, which is kept from construction and handed to the
 * window's view model when that view model is resolved.
 */
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CheckInFile;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.Explorer.WindowControllers;

namespace DorviVio.Windows.Explorer.WindowControllers
{
    public class CheckInFileWindowController: WindowController<CheckInFileWindow, CheckInFileWindowState>
    {
        private object _item;

        public CheckInFileWindowController(ILifetimeScope resolver, object item) : base(resolver)
        {
            _item = item;
        }

        protected override CheckInFileWindowState ResolveViewModel(ILifetimeScope scope)
        {
            // Autofac matches this parameter by the type object, so the view model's object-typed
            // constructor parameter receives the item.
            return scope.Resolve<CheckInFileWindowState>(new TypedParameter(typeof(object), _item));
        }
    }
}
