// Stand-in for System.Windows.FrameworkElement and the list and grid controls of WPF's
// PresentationFramework (test runs under Mono only): the types alone (DependencyObjects, as the
// behaviors attached to them require), so that classes naming them as a behavior's element can be
// loaded; nothing makes or shows one here.
namespace System.Windows
{
    public class FrameworkElement : DependencyObject
    {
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
