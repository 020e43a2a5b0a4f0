/*
 * Abstract base for commands that keep the IApplication passed at construction for their
 * subclasses; CanExecute returns true unless overridden, and each subclass supplies Execute.
 */
using System;
using System.Windows.Input;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.Commands
{
    public abstract class PromptableCommand : ICommand
    {
        protected IApplication Application { get; private set; }

        public event EventHandler CanExecuteChanged;

        public PromptableCommand(IApplication application)
        {
            this.Application = application;
        }

        public virtual bool CanExecute(object parameter)
        {
            return (true);
        }

        public abstract void Execute(object parameter);
    }
}
