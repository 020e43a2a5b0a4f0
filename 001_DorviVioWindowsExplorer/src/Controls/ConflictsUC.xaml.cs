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

            DataContext = new ConflictsUCState(Window.GetWindow(this) as IView);

            dgItems.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ConflictItems"));
        }
    }
}
