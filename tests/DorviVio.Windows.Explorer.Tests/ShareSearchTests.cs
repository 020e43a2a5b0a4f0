using System;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.FileActivity.Tests;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The share window's recipient search: the name typed in runs the search on the server once
    /// typing pauses, and the results reach the window's list.
    /// </summary>
    [Collection("Program")]
    public class ShareSearchTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();

        public ShareSearchTests(ProgramHost host)
        {
            _host = host;
            _host.SignIn(_server);
        }

        public void Dispose() => _server.Dispose();

        [Fact]
        public void Typing_a_name_searches_the_server_and_fills_the_results()
        {
            _server.On("share.asmx", "GetUsersToShare", Ok("GetUsersToShare",
                "<Result><UserToShare><UserId>7</UserId><Username>alee</Username><Fullname>Ann Lee</Fullname><Email>alee@example.org</Email><IsExternal>false</IsExternal></UserToShare></Result>"));
            // As CreateShareWindow.Initialize makes it.
            var state = new CreateShareWindowState(null, _host.Container.Resolve<IShareApi>(), _host.Container.Resolve<IDriveFilesApi>(),
                _host.Container.Resolve<ILoginStatusProvider>(), _host.Container.Resolve<IApiVersionProvider>());
            var filled = new ManualResetEventSlim();
            state.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(state.AutoCompleteSource) && state.AutoCompleteSource.Count > 0) filled.Set(); };

            state.AutoCompleteQuery = "ann";

            Assert.True(filled.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("alee@example.org", state.AutoCompleteSource.Single().Email);
            Assert.Contains("<FilterQuery>ann</FilterQuery>", _server.Requests.Single(r => r.Action == "GetUsersToShare").Text);
        }
    }
}
