// Stand-in for System.Windows.Clipboard of WPF's PresentationCore (test runs under Mono only): the
// queries a handler makes when it is made; this clipboard holds nothing.
namespace System.Windows
{
    public static class Clipboard
    {
        public static bool ContainsFileDropList() => false;

        public static bool ContainsData(string format) => false;
    }
}
