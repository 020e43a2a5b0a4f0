using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DorviVio.Windows.Explorer.ViewModel.Legacy.Settings;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.Explorer.Views.ProgressPopup;
using DorviVio.Windows.Shared;
using GalsaRio.Common.Wpf.Controls;
using GalsaRio.Common.Wpf.Mvvm.Controls;
using GalsaRio.Common.Wpf.Utilities;
using DorviVio.Windows.Explorer.ViewModel.Legacy.FileSystem;

namespace DorviVio.Windows.Explorer.Controls
{
    /// <summary>
    /// Interaction logic for CheckedOutUC.xaml
    /// </summary>
    public partial class CheckedOutUC : UserControl
    {
        /// <summary>
        /// Panel listing files checked out for editing.
        /// </summary>
        public CheckedOutUC()
        {
            InitializeComponent();

            // Source is the CheckedOutFilesLV property of the inherited DataContext, bound in
            // code, so renaming that property leaves the grid empty without a compile error.
            dgCheckedOut.SetBinding(DataGrid.ItemsSourceProperty, new Binding("CheckedOutFilesLV"));
        }
    }
}
