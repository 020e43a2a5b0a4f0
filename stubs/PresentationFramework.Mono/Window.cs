// Stand-in for System.Windows.Window of WPF's PresentationFramework (test runs under Mono only):
// the type alone, which a view (IView) names as its window.
namespace System.Windows
{
    public class Window
    {
    }
}
