using GongSolutions.Wpf.DragDrop;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {

    }
}
