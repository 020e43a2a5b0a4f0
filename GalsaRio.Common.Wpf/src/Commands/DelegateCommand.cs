#region Code description
/* 
Description: Handle commands
 
Source: https://stackoverflow.com/questions/16760204/mvvm-passing-command-from-model-window-i-e-textbox-to-view-model
*/
#endregion

using System;
using System.Linq;
using System.Windows.Input;

namespace GalsaRio.Common.Wpf.Commands
{
    /// <summary>
    /// An untyped command: the parameter reaches both delegates as the raw object, and a missing
    /// predicate means the command is always enabled.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        private Action<object> _executeAction;
        private Predicate<object> _canExecute;

        /// <summary>
        /// The parameterless Action is wrapped in a lambda that drops the parameter. Even a null
        /// Action yields a non-null delegate, and that delegate does nothing.
        /// </summary>
        public DelegateCommand(Action executeAction) : this(_ => executeAction?.Invoke(), null) { }

        /// <summary>
        /// Uses the same wrapping, while the predicate still receives the raw parameter.
        /// </summary>
        public DelegateCommand(Action executeAction, Predicate<object> canExecute) : this(_ => executeAction?.Invoke(), canExecute) { }

        public DelegateCommand(Action<object> executeAction) : this(executeAction, null) { }

        public DelegateCommand(Action<object> executeAction, Predicate<object> canExecute)
        {
            this._executeAction = executeAction;
            this._canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute?.Invoke(parameter) ?? true;
        }

        public void Execute(object parameter)
        {
            // A null Action<object> makes Execute do nothing.
            _executeAction?.Invoke(parameter);
        }
    }
}
