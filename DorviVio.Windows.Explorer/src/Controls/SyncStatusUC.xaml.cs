/*
 * Code-behind for a user control whose constructor loads its XAML and binds the lbStorages list to
 * StoragesList on its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Controls
{
    public partial class SyncStatusUC : UserControl
    {
        public SyncStatusUC()
        {
            InitializeComponent();

            lbStorages.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("StoragesList"));
        }
    }
}
