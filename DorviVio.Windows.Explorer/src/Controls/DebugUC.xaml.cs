/*
 * Code-behind for a WPF user control that does nothing beyond loading its XAML.
 */
using DorviVio.Windows.Explorer.ViewModel.Settings;
using System.Windows;
using System.Windows.Controls;


namespace DorviVio.Windows.Explorer.Controls
{
    public partial class DebugUC : UserControl
    {
        public DebugUC()
        {
            InitializeComponent();
        }
    }
}
