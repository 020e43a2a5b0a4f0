/*
 * Plain WPF window whose code-behind only loads its XAML layout.
 */
using System.Windows;
using DorviVio.Windows.Explorer.Messages;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class SharedFilesWindow : Window
    {
        public SharedFilesWindow()
        {
            InitializeComponent();
        }
    }
}
