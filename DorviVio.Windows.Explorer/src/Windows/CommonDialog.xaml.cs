/*
 * Dialog window that, once loaded, moves keyboard focus to the button matching the DefaultResult
 * of its CommonDialogState data context. The resolver goes to the base window, so this dialog can
 * open further dialogs itself.
 */
using Autofac;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;
using System.Windows;

namespace DorviVio.Windows.Explorer.Windows
{
    /// <summary>
    /// Interaction logic for CommonDialog.xaml
    /// </summary>
    public partial class CommonDialog : DorviVioWindow
    {
        public CommonDialog(ILifetimeScope resolver) : base(resolver)
        {
            InitializeComponent();
            Loaded += Window_Loaded;
        }

        /// <summary>
        /// Runs on Loaded, when the buttons can take focus; a data context of another type, or
        /// null, leaves focus unchanged.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var commonDialogState = this.DataContext as CommonDialogState;
            if (commonDialogState != null)
            {
                switch (commonDialogState.DefaultResult)
                {
                    case MessageBoxResult.OK:
                        Ok.Focus();
                        break;
                    case MessageBoxResult.Yes:
                        Yes.Focus();
                        break;
                    case MessageBoxResult.No:
                        No.Focus();
                        break;
                    case MessageBoxResult.Cancel:
                        Cancel.Focus();
                        break;
                    // None and any other value leave focus where WPF placed it.
                    default:
                        break;
                }
            }
        }
    }
}
