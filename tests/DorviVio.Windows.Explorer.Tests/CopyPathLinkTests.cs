using System;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.Sync;
using DorviVio.Windows.ThirdSight.Tests;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// A start with a link that Copy path made (CopyPathCommand: its server name and the id the
    /// server returned): the start's command-line check, then the main window the start opens with
    /// it, once loaded, opens the link (StarEsLink) against the SOAP answerer (a v12 server).
    /// </summary>
    [Collection("Program")]
    public class CopyPathLinkTests : IDisposable
    {
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";
        private const string LinkId = "0f8fad5b-d9cb-469f-a165-70867728950e";

        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();

        public CopyPathLinkTests(ProgramHost host)
        {
            _host = host;
            _host.SignIn(_server);
            // The drive "Docs" as the server numbers it.
            Configuration.Instance.Storages[0].Id = 7;
        }

        public void Dispose() => _server.Dispose();

        private static string Answer(string action, string inner) =>
            $"<{action}Response{Tempuri}><{action}Result><ResultCode>0</ResultCode>{inner}</{action}Result></{action}Response>";

        [Fact]
        public void A_copied_link_passes_the_command_line_and_opens_its_item_in_the_main_window()
        {
            var link = CopyPathCommand.GetServerName() + Guid.Parse(LinkId);
            _server.On("share.asmx", "GetSharedPath", Answer("GetSharedPath", "<DriveId>7</DriveId><DriveName>Docs</DriveName><Path>report.docx</Path><IsShared>false</IsShared>"))
                   .On("storage.asmx", "GetFileInfo", Answer("GetFileInfo", "<Result><fileUrl>https://files.example/docs/report.docx</fileUrl><fileName>report.docx</fileName><fileSize>4</fileSize></Result>"));
            var handler = new CommandLineParametersHandler(null);
            handler.Parse(new[] { "-Url", link });
            Assert.Null(handler.Errors);

            using (var scope = _host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterModule<SyncModule>();
                builder.RegisterModule<ExplorerModule>();
                builder.Register(c => System.Windows.Threading.Dispatcher.CurrentDispatcher);
                builder.RegisterType<StartLinkTests.Controller>();
            }))
            {
                // As the start (App.OnStartup) takes the activity queue before the main window loads.
                typeof(App).GetProperty(nameof(App.FileActivityHandler)).SetValue(StartContainerTests.NewApp(), scope.Resolve<FileActivityHandler>());
                var view = new TestView();
                var window = scope.Resolve<StartLinkTests.Controller>(new TypedParameter(typeof(string), handler.UrlToOpen)).ViewModelIn(scope, view);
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
