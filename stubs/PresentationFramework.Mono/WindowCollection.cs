// Stand-in for System.Windows.WindowCollection of WPF's PresentationFramework (test runs under Mono
// only): the application's open windows, which code walks with foreach and OfType; empty here.
using System.Collections;

namespace System.Windows
{
    public sealed class WindowCollection : IEnumerable
    {
        public IEnumerator GetEnumerator() => new Window[0].GetEnumerator();
    }
}
