/*
 * Opens a new shared-files window each time it runs. Unlike the file activity command, it does not
 * look for an existing instance, and it can always execute.
 */
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Desktop.UI.Core;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class ViewSharedFilesCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            new SharedFilesWindow().Show();
        }
    }
}
