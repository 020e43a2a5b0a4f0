/*
 * Window showing drive info through a ViewDriveInfoWindowState DataContext. The private
 * parameterless constructor passes null, which leaves the DataContext unset.
 */
using DorviVio.Windows.Explorer.ViewModel.ViewDriveInfo;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class ViewDriveInfoWindow : DorviVioWindow
    {
        private ViewDriveInfoWindow() : this(null)
        {
        }



        public ViewDriveInfoWindow(ViewDriveInfoWindowState state)
        {
            InitializeComponent();

            if (state != null)
                this.DataContext = state;
        }
    }
}
