using System.Windows.Input;

namespace DorviVio.Windows.Common.Wpf.ViewModel.PromptWindow
{
    /// <summary>
    /// Backs PromptWindow; the caption properties hold localized defaults, and Message defaults to
    /// the common error text.
    /// </summary>
    public class PromptWindowViewModel
    {
        #region Public Properties

        public string Title { get; set; } = LocaleStrings.Instance.DorviVio;
        public string Message { get; set; } = LocaleStrings.Instance.CommonError;
        public string OkButtonCaption { get; set; } = LocaleStrings.Instance.StringOk;
        public string CancelButtonCaption { get; set; } = LocaleStrings.Instance.StringCancel;
        public string Text { get; set; }

        /// <summary>
        /// Each command only sets its matching trigger flag.
        /// </summary>
        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// Callers poll or observe these flags to learn which button was pressed; nothing here
        /// closes the window.
        /// </summary>
        public bool OkTrigger { get; set; }
        public bool CancelTrigger { get; set; }

        #endregion Public Properties

        public PromptWindowViewModel()
        {
            OkCommand = new GalsaRio.Common.Wpf.Commands.DelegateCommand(() => OkTrigger = true);
            CancelCommand = new GalsaRio.Common.Wpf.Commands.DelegateCommand(() => CancelTrigger = true);
        }
    }
}
