/*
 * Dialog that, once loaded, moves keyboard focus to the Ok or Cancel button chosen by the
 * DefaultResult of its UploadNotificationDialogState DataContext.
 */
using System.Windows;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class UploadNotificationDialog : DorviVioWindow
    {
        public UploadNotificationDialog()
        {
            InitializeComponent();

            // Focus is set on Loaded because the constructor never sets the DataContext, and
            // buttons take focus only once loaded.
            this.Loaded += Window_Loaded;
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var state = this.DataContext as UploadNotificationDialogState;

            if (state != null)
            {
                // Any other result, such as Yes or None, leaves focus unchanged.
                switch (state.DefaultResult)
                {
                    case MessageBoxResult.OK:
                        Ok.Focus();
                        break;
                    case MessageBoxResult.Cancel:
                        Cancel.Focus();
                        break;
                }
            }
        }
    }
}
