// Stand-in for System.Windows.Interop.HwndSource of WPF's PresentationCore (test runs under Mono
// only): the type alone, which 001's shell-hook handler keeps its hidden window in, so that the
// file-open tasks that take that handler can be loaded; no window is made here.
namespace System.Windows.Interop
{
    public class HwndSource
    {
    }
}
