/*
 * Opens the settings window through a SettingsWindowController resolved from the Autofac scope. It
 * selects the page passed as the parameter, or the Sync page otherwise.
 */
using System;
using System.Windows.Input;
using Autofac;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.Explorer.WindowControllers;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class ShowSettingsCommand : ICommand
    {
        private ILifetimeScope _resolver = null;

        public event EventHandler CanExecuteChanged;

        public ShowSettingsCommand(ILifetimeScope resolver)
        {
            _resolver = resolver;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A null parameter or any non-SettingsWindowPage value falls back to the Sync page.
            SettingsWindowPage page = parameter is SettingsWindowPage ? (SettingsWindowPage)parameter : SettingsWindowPage.Sync;
            // The controller is resolved on every execution, so whether it is a new instance
            // depends on how it is registered.
            SettingsWindowController controller = _resolver.Resolve<SettingsWindowController>();
            controller.CreateWindow();
            controller.SetSelectedPage(page);
            controller.ShowWindow();
        }
    }
}
