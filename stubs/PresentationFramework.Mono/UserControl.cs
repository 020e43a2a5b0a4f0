// Stand-in for System.Windows.Controls.UserControl of WPF's PresentationFramework (test runs under
// Mono only): the type alone, so that a module registering its controls (022's ThirdSightModule)
// can be loaded; nothing makes or shows one here.
namespace System.Windows.Controls
{
    public class UserControl
    {
    }
}
