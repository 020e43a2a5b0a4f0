// Stand-in for System.Windows.Media.ImageSource of WPF's PresentationCore (test runs under Mono
// only): the type the tray's handler keeps its icons in, so that the handler can be loaded; nothing
// is drawn.
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}
