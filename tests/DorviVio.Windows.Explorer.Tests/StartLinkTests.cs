using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.Sync;
using DorviVio.Windows.ThirdSight.Tests;
using GalaSoft.MvvmLight.Messaging;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// A start with -Url (App.OnStartup, or a second instance handing its link over), here a link
    /// that Copy path made (CopyPathCommand: its server name and the id the server returned): the
    /// start's command-line check, then the main window's controller made with the link, as the app
    /// resolves it, resolves the window's view model in its own scope (the program host's container
    /// with ExplorerModule and 006's SyncModule, as the start registers them; the window itself,
    /// which WPF would make, is stood in for by a view); once loaded, the window opens the link
    /// (StarEsLink) against the SOAP answerer (a v12 server).
    /// </summary>
    [Collection("Program")]
    public class StartLinkTests : IDisposable
    {
        private const string LinkId = "0f8fad5b-d9cb-469f-a165-70867728950e";

        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();

        public StartLinkTests(ProgramHost host)
        {
            _host = host;
            _host.SignIn(_server);
            // The drive "Docs" as the server numbers it.
            Configuration.Instance.Storages[0].Id = 7;
        }

        public void Dispose() => _server.Dispose();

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

        /// <summary>
        /// The scope the start resolves the main window's controller in: the program host's
        /// container with 006's SyncModule and ExplorerModule, the dispatcher, and the controller as
        /// ExplorerModule registers MainWindowController; then what a test adds.
        /// </summary>
        internal static ILifetimeScope MainWindowScope(ProgramHost host, Action<ContainerBuilder> register = null) =>
            host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterModule<SyncModule>();
                builder.RegisterModule<ExplorerModule>();
                builder.Register(c => System.Windows.Threading.Dispatcher.CurrentDispatcher);
                builder.RegisterType<Controller>();
                register?.Invoke(builder);
            });

        /// <summary>
        /// The main window's view model as the start makes the window, with the link to open (or none).
        /// </summary>
        internal static MainWindowState MainWindow(ILifetimeScope scope, string link, IView view) =>
            scope.Resolve<Controller>(new TypedParameter(typeof(string), link)).ViewModelIn(scope, view);

        [Fact]
        public void A_start_with_a_copied_link_passes_the_command_line_gives_the_main_window_the_link_to_open_and_opens_its_item()
        {
            var link = CopyPathCommand.GetServerName() + Guid.Parse(LinkId);
            _server.On("share.asmx", "GetSharedPath", Ok("GetSharedPath", "<DriveId>7</DriveId><DriveName>Docs</DriveName><Path>report.docx</Path><IsShared>false</IsShared>"))
                   .On("storage.asmx", "GetFileInfo", Ok("GetFileInfo", "<Result><fileUrl>https://files.example/docs/report.docx</fileUrl><fileName>report.docx</fileName><fileSize>4</fileSize></Result>"));
            var handler = new CommandLineParametersHandler(null);
            handler.Parse(new[] { "-Url", link });
            Assert.Null(handler.Errors);

            using (var scope = MainWindowScope(_host))
            {
                StartContainerTests.AppQueue(scope);
                var view = new TestView();
                var window = MainWindow(scope, handler.UrlToOpen, view);
                // Read when the window has loaded (StarEsLink).
                Assert.Equal(handler.UrlToOpen, typeof(MainWindowState).GetField("urlToOpen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window));
                Assert.Equal(SearchMode.SearchAllDrives, window.SearchMode);
                window.LoadedCommand.Execute(null);
                // Online, as the network status service answers the window's Loaded (not on the
                // window's own messenger here).
                typeof(MainWindowState).GetProperty(nameof(MainWindowState.IsOnline)).SetValue(window, true);
                // What the start sends to the window's dispatcher once it has loaded.
                window.StarEsLink(handler.UrlToOpen);

                // The server is asked for the link's shared path, then for the item it names, which
                // the window opens in its drive.
                Assert.True(SpinWait.SpinUntil(() => !window.IsLoadingFiles && window.CurrentFolder?.Title == "Docs", 10000));
                Assert.Contains($"<Guid>{LinkId}</Guid>", _server.Requests.Single(r => r.Action == "GetSharedPath").Text);
                Assert.Contains("report.docx", _server.Requests.Single(r => r.Action == "GetFileInfo").Text);
                Assert.Empty(view.Messages);
            }
        }
    }
}
