using System.Windows;
using System.Windows.Controls;
using DorviVio.Windows.Common.Wpf.ViewModel.PromptWindow;

namespace DorviVio.Windows.Common.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for PromptWindow.xaml
    /// </summary>
    public partial class PromptWindow : Window
    {
        #region Public Properties

        /// <summary>
        /// Null if DataContext is replaced with another type.
        /// </summary>
        public PromptWindowViewModel ViewModel => DataContext as PromptWindowViewModel;

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// The view model must be set after InitializeComponent; the XAML bindings resolve against
        /// it.
        /// </summary>
        public PromptWindow()
        {
            InitializeComponent();
            DataContext = new PromptWindowViewModel();
        }

        #endregion Public Constructors
    }
}
