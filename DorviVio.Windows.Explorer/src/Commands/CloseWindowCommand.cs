/*
 * Closes the window that hosts the element given as the command parameter, and does nothing for a
 * parameter that is not a dependency object. Any exception the close throws is logged as a warning
 * and not rethrown. The command can always execute.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using DorviVio.Desktop.UI.Core;
using GalsaRio.Log;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Commands
{
    [Log]
    public class CloseWindowCommand : ICommand
    {
        public event System.EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            DependencyObject dependencyObject = parameter as DependencyObject;
            if (dependencyObject != null)
            {
                // GetWindow finds the window that holds the element. It returns null for an
                // element that is not in any window, and the check below skips that case.
                Window window = Window.GetWindow(dependencyObject);
                try
                {
                    // Windows that report themselves disposed are skipped, so Close is only called
                    // on a live window.
                    if (window != null && !window.IsDisposed())
                        window.Close();
                }
                catch (Exception e)
                {
                    // log and do nothing
                    Logger.Warn(e);
                }
            }
        }
    }
}
