/*
 * Moves keyboard focus to the UIElement passed as the parameter; it does nothing for a null,
 * non-UIElement or non-focusable parameter and can always execute.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands
{
    public class FocusControlCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            UIElement uiElement = parameter as UIElement;
            if (uiElement?.Focusable == true)
            {
                // Focus to the optional parameter
                uiElement.Focus();
            }
        }
    }
}
