/*
 * Code-behind that binds the file grid's rows to the Items property of whatever object is the
 * window's data context.
 */
using DorviVio.Desktop.UI.Support.WindowController;
using System.Windows;
using System.Windows.Controls;

namespace DorviVio.Desktop.UI.Support.Window
{
    public partial class SyncTraceWindow 
        : System.Windows.Window
    {
        public SyncTraceWindow()
        {
            InitializeComponent();
            dgFiles.SetBinding(DataGrid.ItemsSourceProperty, new System.Windows.Data.Binding("Items"));
        }
    }
}
