/*
 * Code-behind for a user control that loads its XAML and binds the dgItems grid to ConflictItems
 * on whatever DataContext it gets; no other behaviour is defined here.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Controls
{
    public partial class ConflictsUC : UserControl
    {
        public ConflictsUC()
        {
            InitializeComponent();

            // The page's state (ConflictsUCState) is made and set by SettingsWindowController.
            dgItems.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ConflictItems"));
        }
    }
}
