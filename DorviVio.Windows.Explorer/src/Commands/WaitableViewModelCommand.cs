using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;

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

        /// <summary>
        /// A locale text of the app's resources, by its key without the "String" prefix
        /// ("DeleteFile" reads "StringDeleteFile"); null when the key is missing.
        /// </summary>
        protected static string StringAssets(string key)
        {
            return System.Windows.Application.Current?.Resources["String" + key] as string;
        }

        /// <summary>
        /// Shows a message box owned by the view, on the UI thread, and returns the answer.
        /// </summary>
        protected async Task<MessageBoxResult> ShowMessageBoxAsync(string message, string title, MessageBoxButton buttons = MessageBoxButton.OK)
        {
            MessageBoxResult result = MessageBoxResult.None;
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                result = View.ShowMessageBox(message, title, buttons);
            });
            return result;
        }

        /// <summary>
        /// Lets the dispatcher run what is queued above background priority (pending selection and
        /// layout updates) before the command reads the selection.
        /// </summary>
        protected void EnsureIdle()
        {
            System.Windows.Application.Current?.Dispatcher?.Invoke(() => { }, DispatcherPriority.Background);
        }

        /// <summary>
        /// True when the provider reports the app online (or there is no provider); otherwise the
        /// network error is shown and false returned, so the command stops before calling the
        /// server.
        /// </summary>
        protected async Task<bool> EnsureNetworkConnectedAsync(IIsOnlineProvider isOnlineProvider)
        {
            if (isOnlineProvider == null || isOnlineProvider.IsOnline)
            {
                return true;
            }

            await ShowMessageBoxAsync(DorviVio.Windows.Common.LocaleStrings.Instance.NetworkError, DorviVio.Windows.Common.MessageBoxEs.Title);
            return false;
        }

        /// <summary>
        /// The storage items a command is given: those of a list, or the one item passed.
        /// </summary>
        protected static List<StorageItem> StorageItemsOf(object parameter)
        {
            var items = (parameter as IEnumerable<object>)?.OfType<StorageItem>().ToList() ?? new List<StorageItem>();
            if (parameter is StorageItem storageItem)
            {
                items.Add(storageItem);
            }

            return items;
        }

        /// <summary>
        /// Asks the question (Yes/No, No the default) over the titles of the items, folders ending
        /// in "/"; true when the answer is Yes.
        /// </summary>
        protected async Task<bool> ConfirmItemsAsync(Dispatcher dispatcher, string question, IEnumerable<StorageItem> items)
        {
            var titles = string.Join("\n - ", items.Select(i => i.Title + (i is FolderItem ? "/" : "")));
            var answer = await dispatcher.InvokeAsync(() => View.ShowMessageBox($"{question}:\n - {titles}", DorviVio.Windows.Common.MessageBoxEs.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No));
            return answer == MessageBoxResult.Yes;
        }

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
