// Stand-in for the controls of WPF's PresentationFramework that 018's ProgressWindow names in its
// fields (test runs under Mono only): the types alone, so that the commands which run their work
// behind a progress window can be loaded; nothing makes or shows one here.
namespace System.Windows.Controls
{
    public class TextBlock
    {
    }

    public class ProgressBar
    {
    }

    public class Button
    {
    }
}
