#pragma warning disable 1591,1572,1573

namespace DorviVio.Windows.Explorer.ViewModel.Main
{

    using DorviVio.Windows.Explorer.Interfaces;
    using DorviVio.Windows.FileActivity.Interfaces;
    using GongSolutions.Wpf.DragDrop;

    public partial class MainWindowState : IWaitableFilesViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState
    {
    }
}
