/*
 * Code-behind for a WPF user control that loads its XAML and binds the bBackupItems list to the
 * inherited DataContext's BackupItemsList.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Controls;

public partial class BackupStatusUC : UserControl
{
    public BackupStatusUC()
    {
        InitializeComponent();

        bBackupItems.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("BackupItemsList"));
    }
}
