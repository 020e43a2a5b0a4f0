// Stand-in for System.Windows.Application of WPF's PresentationFramework (test runs under Mono
// only): the application-wide resources that view models look their icons and texts up in. The
// last one made is Current, as the one WPF application of a process is. Like WPF's, it is a
// DispatcherObject: its Dispatcher is that of the thread that made it.
namespace System.Windows
{
    public class Application : System.Windows.Threading.DispatcherObject
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        /// <summary>
        /// The open windows: none in a test run.
        /// </summary>
        public WindowCollection Windows { get; } = new WindowCollection();

        /// <summary>
        /// Ends nothing in a test run.
        /// </summary>
        public void Shutdown()
        {
        }

        /// <summary>
        /// Not raised in a test run; there so that an application class overriding it can be loaded.
        /// </summary>
        protected virtual void OnStartup(StartupEventArgs e)
        {
        }

        /// <summary>
        /// Not raised in a test run; there so that an application class overriding it can be loaded.
        /// </summary>
        protected virtual void OnExit(ExitEventArgs e)
        {
        }
    }

    public class StartupEventArgs : EventArgs
    {
        public string[] Args { get; } = new string[0];
    }

    public class ExitEventArgs : EventArgs
    {
    }
}
