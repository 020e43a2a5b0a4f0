/*
 * Opens the file activity window from a command binding. When FileActivityWindow.Instance already
 * exists it shows that window again and passes it to BringToUser; a new window is created only
 * when Instance is null.
 */
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Desktop.UI.Core;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class FileActivityCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (FileActivityWindow.Instance != null)
            {
                FileActivityWindow.Instance.Show();
                FileActivityWindow.Instance.BringToUser();
            }
            else
                new FileActivityWindow().Show();
        }
    }
}
