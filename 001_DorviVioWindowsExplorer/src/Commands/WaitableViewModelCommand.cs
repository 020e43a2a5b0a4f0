using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorviVio.Windows.Explorer.Interfaces;

namespace DorviVio.Windows.Explorer.Commands
{
    /// <summary>
    /// Sets IsLoadingFiles for the whole of ExecuteAsync and always clears it afterwards.
    /// </summary>
    public abstract class WaitableViewModelCommand : System.Windows.Input.ICommand
    {
        public abstract Task ExecuteAsync(object parameter);

        protected IWaitableViewModel ViewModel { get; private set; }

        protected IView View { get; private set; }

        public WaitableViewModelCommand(IWaitableViewModel viewModel)
        {
            this.ViewModel = viewModel;
            // View is taken once here; a later change to ViewModel.View is not seen.
            this.View = this.ViewModel?.View;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return (true);
        }

        /// <summary>
        /// async void: exceptions from ExecuteAsync are not returned to the caller; the finally
        /// block still clears the flag first.
        /// </summary>
        public async void Execute(object parameter)
        {
            if (this.ViewModel != null)
                this.ViewModel.IsLoadingFiles = true;

            try
            {
                await ExecuteAsync(parameter);
            }
            finally
            {
                if (this.ViewModel != null)
                    this.ViewModel.IsLoadingFiles = false;
            }
        }
    }
}
