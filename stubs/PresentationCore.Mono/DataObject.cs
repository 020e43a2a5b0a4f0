// Stand-in for System.Windows.DataObject of WPF's PresentationCore (test runs under Mono only): the
// type alone, which commands keep clipboard data in; nothing is put on a clipboard here.
namespace System.Windows
{
    public class DataObject
    {
    }
}
