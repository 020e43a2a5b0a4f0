#region Code description
/* 
Description: Handle commands
 
Source: https://stackoverflow.com/questions/16760204/mvvm-passing-command-from-model-window-i-e-textbox-to-view-model#answer-16760743
    - https://stackoverflow.com/a/16760743
*/
#endregion

using System;
using System.Linq;
using System.Windows.Input;

namespace GalsaRio.Common.Wpf.Commands
{
    /// <summary>
    /// A command with a typed parameter: Execute and CanExecute cast the incoming object to T and
    /// pass it to the stored delegates.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        public event EventHandler CanExecuteChanged;

        private Action<T> _executeAction;
        private Predicate<T> _canExecute;

        public DelegateCommand(Action<T> executeAction) : this(executeAction, null) { }

        public DelegateCommand(Action<T> executeAction, Predicate<T> canExecute)
        {
            this._executeAction = executeAction;
            this._canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A parameter that is not a T, including null, becomes default(T). For
            // DelegateCommand<int>, a string "5" arrives as 0.
            var param = parameter is T ? (T)parameter : default(T);
            // Without a predicate the command is always enabled.
            return _canExecute?.Invoke(param) ?? true;
        }

        public void Execute(object parameter)
        {               
            var param = parameter is T ? (T)parameter : default(T);
            // A null action makes Execute do nothing.
            _executeAction?.Invoke(param);
        }
    }
}
