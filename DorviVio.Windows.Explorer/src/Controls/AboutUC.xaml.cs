/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using DorviVio.Windows.Explorer.Utils;
using System.Windows;
using System.Windows.Controls;

namespace DorviVio.Windows.Explorer.Controls
{
    public partial class AboutUC : UserControl
    {
        public AboutUC()
        {
            InitializeComponent();
        }
    }
}
