/*
 * Shuts the application down when a window closes, ExitOnLastWindow is set, and no open window of
 * the closed window's type remains. As a markup extension it returns itself, so XAML can create it
 * inline as the command.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Commands
{
    public class WindowClosedCommand : MarkupExtension, ICommand
    {
        public event System.EventHandler CanExecuteChanged;

        public bool ExitOnLastWindow { get; set; }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (parameter is System.Windows.Window closedWindow)
            {
                System.Type windowType = closedWindow.GetType();  
                if (this.ExitOnLastWindow && this.IsLastWindow(windowType))
                {
                    Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// Returns true only if no window in Application.Current.Windows is an instance of the
        /// type. Because IsInstanceOfType is used, windows of derived types also count as
        /// remaining.
        /// </summary>
        private bool IsLastWindow(Type windowType)
        {
            var isLastWindow = true;

            foreach (Window window in Application.Current.Windows)
            {
                if (windowType.IsInstanceOfType(window))
                {
                    isLastWindow = false;
                    break;
                }
            }

            return isLastWindow;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
