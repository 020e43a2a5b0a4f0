// Stand-in for System.Windows.Controls.WebBrowser of WPF's PresentationFramework (test runs under
// Mono only): the type alone, which 020's Browser names as its default browser control.
namespace System.Windows.Controls
{
    public class WebBrowser
    {
    }
}
