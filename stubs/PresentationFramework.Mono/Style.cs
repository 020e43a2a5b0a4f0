// Stand-in for System.Windows.Style of WPF's PresentationFramework (test runs under Mono only):
// a type that view models hold (an icon's font style), nothing it styles.
namespace System.Windows
{
    public class Style
    {
    }
}
