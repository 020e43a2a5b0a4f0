using System.Reflection;
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.Sync;
using DorviVio.Windows.ThirdSight.Tests;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// A start with -Url (App.OnStartup, or a second instance handing its link over): the main
    /// window's controller made with the link, as the app resolves it, resolves the window's view
    /// model in its own scope (the program host's container with ExplorerModule and 006's
    /// SyncModule, as the start registers them; the window itself, which WPF would make, is stood
    /// in for by a view).
    /// </summary>
    [Collection("Program")]
    public class StartLinkTests
    {
        private const string Link = "as://host/0f8fad5b-d9cb-469f-a165-70867728950e";

        private readonly ProgramHost _host;

        public StartLinkTests(ProgramHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The controller's own scope and view-model resolve, with a view in place of the window.
        /// </summary>
        internal class Controller : MainWindowController
        {
            public Controller(ILifetimeScope resolver, string urlToOpen) : base(resolver, urlToOpen)
            {
            }

            public MainWindowState ViewModelIn(ILifetimeScope scope, IView view) => ResolveViewModel(scope.BeginLifetimeScope(builder =>
            {
                CreateIocContainer(builder);
                builder.RegisterInstance(view);
                // The window's own messenger keeps it from answering the other tests' messages.
                builder.RegisterInstance<IMessenger>(new Messenger());
            }));
        }

        [Fact]
        public void A_start_with_a_link_gives_the_main_window_the_link_to_open()
        {
            using (var scope = _host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterModule<SyncModule>();
                builder.RegisterModule<ExplorerModule>();
                builder.Register(c => System.Windows.Threading.Dispatcher.CurrentDispatcher);
                // As ExplorerModule registers MainWindowController.
                builder.RegisterType<Controller>();
            }))
            {
                var controller = scope.Resolve<Controller>(new TypedParameter(typeof(string), Link));

                var state = controller.ViewModelIn(scope, new TestView());

                // Read when the window has loaded (StarEsLink).
                Assert.Equal(Link, typeof(MainWindowState).GetField("urlToOpen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(state));
                Assert.Equal(SearchMode.SearchAllDrives, state.SearchMode);
            }
        }
    }
}
