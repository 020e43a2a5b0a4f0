/*
 * Window showing permissions through a ViewPermissionsWindowState DataContext. The private
 * parameterless constructor chains with null, which leaves the DataContext untouched.
 */
using DorviVio.Windows.Explorer.ViewModel.ViewPermissions;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class ViewPermissionsWindow : DorviVioWindow
    {
        private ViewPermissionsWindow() : this(null)
        {
        }



        public ViewPermissionsWindow(ViewPermissionsWindowState state)
        {
            InitializeComponent();

            if (state != null)
                this.DataContext = state;
        }
    }
}
