// Stand-in for System.Windows.Clipboard of WPF's PresentationCore (test runs under Mono only): the
// queries a handler makes when it is made and the drop list a paste reads; this clipboard holds
// nothing.
namespace System.Windows
{
    public static class Clipboard
    {
        public static bool ContainsFileDropList() => false;

        public static bool ContainsData(string format) => false;

        public static System.Collections.Specialized.StringCollection GetFileDropList() => new System.Collections.Specialized.StringCollection();
    }
}
