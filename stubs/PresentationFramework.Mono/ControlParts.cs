// Stand-in for parts of WPF's PresentationFramework that the app's commands and tasks name in
// fields (test runs under Mono only): the types alone, so that Autofac's scan of those classes
// (001's ExplorerModule) can load them; nothing makes or uses one here.
namespace System.Windows.Controls
{
    public class DataGridCell
    {
    }

    public class DataGridColumn
    {
    }

    public class DataGridCellEditEndingEventArgs : EventArgs
    {
    }

    public class DataGridRow
    {
    }

    public class ListViewItem
    {
    }

    public class TextBox
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class DataGridCellsPresenter
    {
    }
}
