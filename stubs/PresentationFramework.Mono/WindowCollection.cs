// Stand-in for System.Windows.WindowCollection of WPF's PresentationFramework (test runs under Mono
// only): the application's open windows, which code walks with foreach; empty here.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows
{
    public sealed class WindowCollection : ICollection
    {
        private readonly List<Window> _windows = new List<Window>();

        public int Count => _windows.Count;

        public bool IsSynchronized => false;

        public object SyncRoot => _windows;

        public void CopyTo(Array array, int index) => ((ICollection)_windows).CopyTo(array, index);

        public IEnumerator GetEnumerator() => _windows.GetEnumerator();
    }
}
