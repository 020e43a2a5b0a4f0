using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Notifications;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity
{
    public partial class FileActivityWindowState
    {
    }
}
