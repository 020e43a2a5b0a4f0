/*
 * Confirms and then clears the file activity queue. The two flags choose which question the user
 * is asked, and once the user answers Yes the same flags are passed to the app-wide handler's
 * ClearQueue on a worker thread.
 */
using System;
using System.Windows;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.Interfaces;
using System.Threading.Tasks;
using static DorviVio.Windows.Explorer.App;

namespace DorviVio.Windows.Explorer.Commands.FileActivity
{
    public class ClearAllCommand : WaitableViewModelCommand
    {
        public ClearAllCommand(IWaitableViewModel viewModel) : base(viewModel)
        {
        }

        public bool IsClearAll { get; set; } = false;

        public bool IsClearFail { get; set; } = false;
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            // IsClearAll takes precedence over IsClearFail; with both flags false, the prompt asks
            // about clearing successful activities.
            var prompt = IsClearAll ? LocaleStrings.Instance.StringPromptFileActivityClearAll :
                            IsClearFail ? LocaleStrings.Instance.StringPromptFileActivityClearFailed :
                            LocaleStrings.Instance.StringPromptFileActivityClearSuccess;
            if (View.ShowMessageBox(prompt, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

            // The clearing runs off the UI thread, and the command awaits it.
            await Task.Run(() =>
            {
                DorviVio.Windows.Explorer.App.Instance.FileActivityHandler.ClearQueue(IsClearAll, IsClearFail);
            });
        }
    }
}
