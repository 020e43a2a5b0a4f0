// Stand-in for System.Windows.Application of WPF's PresentationFramework (test runs under Mono
// only): the application-wide resources that view models look their icons and texts up in. The
// last one made is Current, as the one WPF application of a process is.
namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
    }
}
