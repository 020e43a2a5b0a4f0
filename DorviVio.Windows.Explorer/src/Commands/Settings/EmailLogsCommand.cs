using DorviVio.Windows.Explorer.Interfaces;
using GalsaRio.Log;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.Settings
{
    /// <summary>
    /// used to show the app log file within the file explorer, so it can be sent on
    /// </summary>
    public class EmailLogsCommand : ICommand
    {
        #region private members
        private IView view;
        #endregion

        public EmailLogsCommand(IView view)
        {
            this.view = view;                       
        }

        #region ICommand Members
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter)
        {
            return true;
        }

        [Log]
        public void Execute(object parameter)
        {
            // Delegates to OpenLocalFileLocationCommand with the same parameter, so a null
            // parameter selects the app log file and a string selects that path instead.
            var cmd = new OpenLocalFileLocationCommand(view);

            cmd.Execute(parameter);
        }

        #endregion
    }
}
