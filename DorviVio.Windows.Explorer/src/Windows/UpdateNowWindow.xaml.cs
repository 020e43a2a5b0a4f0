/*
 * DorviVioWindow whose code-behind only loads its XAML layout through InitializeComponent.
 */
using DorviVio.Windows.Explorer.ViewModel.UpdateNow;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class UpdateNowWindow : DorviVioWindow
    {
        public UpdateNowWindow()
        {
            InitializeComponent();
        }
    }
}
