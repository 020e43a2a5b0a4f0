// Stand-in for System.Windows.Media.Imaging.BitmapImage of WPF's PresentationCore (test runs
// under Mono only): the type a preview image keeps its decoded thumbnail in; nothing is decoded.
namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
    }
}
