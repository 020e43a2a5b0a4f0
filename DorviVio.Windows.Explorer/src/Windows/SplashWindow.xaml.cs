using System.Windows;

namespace DorviVio.Windows.Explorer.Windows
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        /// <summary>
        /// Builds the splash screen from its markup; it sets no data context.
        /// </summary>
        public SplashWindow()
        {
            InitializeComponent();
        }
    }
}
