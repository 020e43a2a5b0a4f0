/*
 * Dialog that, once loaded, focuses the Ok or Cancel button named by the DefaultResult of its
 * CommonDialogState DataContext, so pressing Enter acts on that choice.
 */
using System.Windows;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class WorkflowTypeSelectDialog : DorviVioWindow
    {
        public WorkflowTypeSelectDialog()
        {
            InitializeComponent();

            this.Loaded += Window_Loaded;
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The as-cast accepts any CommonDialogState subtype. A DataContext of another type
            // yields null, and focus is left alone.
            var state = this.DataContext as CommonDialogState;

            if (state != null)
            {
                switch(state.DefaultResult)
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
