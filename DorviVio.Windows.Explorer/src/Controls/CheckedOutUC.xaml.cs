/*
 * Code-behind for a WPF user control whose only logic loads its XAML and binds the dgCheckedOut
 * grid's rows to the DataContext's CheckedOutFilesLV property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using GalsaRio.Common.Wpf.Controls;

namespace DorviVio.Windows.Explorer.Controls
{
    /// <summary>
    /// Interaction logic for CheckedOutUC.xaml
    /// </summary>
    public partial class CheckedOutUC : UserControl
    {
        public CheckedOutUC()
        {
            InitializeComponent();

            // The binding path resolves against whatever DataContext the control inherits, so the
            // object set there must expose CheckedOutFilesLV.
            dgCheckedOut.SetBinding(DataGrid.ItemsSourceProperty, new Binding("CheckedOutFilesLV"));
        }
    }
}
