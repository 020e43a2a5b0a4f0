// Stand-in for System.Windows.Media.Imaging.BitmapImage and its bases BitmapSource and
// ImageSource of WPF's PresentationCore (test runs under Mono only): the types a preview image
// keeps its decoded thumbnail in, a view model and the tray's handler their icons; nothing is decoded.
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
    }

    public class BitmapImage : BitmapSource
    {
    }
}
