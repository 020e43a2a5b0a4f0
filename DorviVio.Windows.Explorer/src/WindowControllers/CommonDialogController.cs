/*
 * Carries a message-box style dialog's title, message, buttons, icon and default result into a
 * CommonDialogState view model for a CommonDialog window. The constructor only stores the values,
 * and ResolveViewModel passes them to the given Autofac lifetime scope.
 */
using Autofac;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;
using DorviVio.Windows.Explorer.Windows;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;

namespace DorviVio.Windows.Explorer.WindowControllers
{
    public class CommonDialogController : WindowController<CommonDialog, CommonDialogState>
    {
        /// <summary>
        /// These settings are kept unchanged from construction, so every call to ResolveViewModel
        /// gets the same dialog settings.
        /// </summary>
        private string _title;
        private string _message;
        private MessageBoxButton _buttons;
        private MessageBoxImage _image;
        private MessageBoxResult _defaultResult;


        public CommonDialogController(ILifetimeScope resolver, string title, string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
            : base(resolver)
        {
            _title = title;
            _message = message;
            _buttons = buttons;
            _image = image;
            _defaultResult = defaultResult;
        }

        protected override CommonDialogState ResolveViewModel(ILifetimeScope scope)
        {
            // Each NamedParameter is matched to a CommonDialogState constructor parameter by name,
            // so renaming a parameter there without renaming it here breaks resolution.
            return scope.Resolve<CommonDialogState>(new NamedParameter("title", _title),
                                                    new NamedParameter("message", _message),
                                                    new NamedParameter("buttons", _buttons),
                                                    new NamedParameter("image", _image),
                                                    new NamedParameter("defaultResult", _defaultResult));
        }
    }
}
