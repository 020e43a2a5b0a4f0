/*
 * Opens a new AboutWindow without blocking, each time the command runs.
 */
using DorviVio.Windows.Explorer.Windows;
using System;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class AboutCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // The command is always enabled, so CanExecuteChanged is never raised.
            return true;
        }

        public void Execute(object parameter)
        {
            var about = new AboutWindow();
            about.Show();
        }
    }
}
