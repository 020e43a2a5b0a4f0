// Stand-in for System.Windows.Media.Imaging.BitmapImage and its base BitmapSource of WPF's
// PresentationCore (test runs under Mono only): the types a preview image keeps its decoded
// thumbnail in and a view model its icons; nothing is decoded.
namespace System.Windows.Media.Imaging
{
    public class BitmapSource
    {
    }

    public class BitmapImage : BitmapSource
    {
    }
}
