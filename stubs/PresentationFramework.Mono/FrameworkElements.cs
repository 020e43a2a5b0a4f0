// Stand-in for System.Windows.FrameworkElement and the list and grid controls of WPF's
// PresentationFramework (test runs under Mono only): the types (DependencyObjects, as the
// behaviors attached to them require) and the DataContext a dialog's caller reads, so that classes
// naming them can be loaded; nothing makes or shows one here.
namespace System.Windows
{
    public class FrameworkElement : DependencyObject
    {
        public object DataContext { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class ListBox : FrameworkElement
    {
    }

    public class ListView : ListBox
    {
    }

    public class DataGrid : FrameworkElement
    {
    }
}
