/*
 * Opens a link from the command parameter with Process.Start. It falls back to a fixed default
 * site when the parameter is null, empty or not an http/https address.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Commands
{
    [Log]
    public class OpenHyperLinkCommand : ICommand
    {
        public event System.EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Check that the link starts with http
            var link = "http://www.fileportal.example";

            if (parameter != null)
            {
                var s = parameter.ToString();
                if (!string.IsNullOrEmpty(s) && (s.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) || s.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase)))
                {
                    link = s;
                }
            }

            Process.Start(link);
        }
    }
}
