// Stand-in for System.Windows.Window of WPF's PresentationFramework (test runs under Mono only):
// the type, which a view (IView) names as its window, and the owner a dialog is given before it
// opens (never opened here).
namespace System.Windows
{
    public class Window : FrameworkElement
    {
        public Window Owner { get; set; }
    }
}
