/*
 * Dialog that lists files to overwrite and puts keyboard focus on the button matching the default
 * result, once the window has loaded. The data context is assigned by the caller rather than here.
 */
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class FilesOverwriteDialog
    {
        private ILifetimeScope lifetimeScope;
        #region Constructor

        public FilesOverwriteDialog()
        {
            InitializeComponent();

            this.Loaded += Window_Loaded;

            // The binding resolves against whatever DataContext is assigned later, so the grid
            // stays empty until a FilesOverwriteDialogState is set.
            dgFilesOverwrite.SetBinding(DataGrid.ItemsSourceProperty, new Binding(nameof(FilesOverwriteDialogState.FilesOverwrite)));
        }

        #endregion

        #region Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus has to wait for Loaded, because the data context and the buttons are only
            // ready once the window is loaded; with any other DataContext type, no button is
            // focused.
            if (this.DataContext is FilesOverwriteDialogState viewModel)
            {
                // Any result other than Yes, No or Cancel leaves focus where WPF puts it by
                // default.
                switch (viewModel.DefaultResult)
                {
                    case MessageBoxResult.Yes:
                        this.Yes.Focus();
                        break;
                    case MessageBoxResult.No:
                        this.No.Focus();
                        break;
                    case MessageBoxResult.Cancel:
                        this.Cancel.Focus();
                        break;
                }
            }
        }

        #endregion
    }
}
