using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using Autofac.Core;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.Message;
using DorviVio.Desktop.ApiClient.Model.Api;
using DorviVio.Desktop.ApiClient.Model.Auth;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Model;
using DorviVio.Desktop.FileActivity.Api;
using DorviVio.Desktop.FileActivity.Api.Task;
using DorviVio.Desktop.Services.ActiveDirectory;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Messages;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Helpers.DeviceId;
using GalsaRio.Common.Messages;
using Xunit;

namespace DorviVio.Desktop.FileActivityApi.Tests
{
    /// <summary>
    /// The connection check as the activity queue runs it while signed out: the task resolved for
    /// its item from a container with FileActivityApiModule and 002's ActiveDirectoryModule (on
    /// this machine the PC is never joined to a domain), then ProcessMain. The sign-in state,
    /// the network and the sign-in call are stood in for.
    /// </summary>
    public class CheckConnectionStatusTaskTests : IDisposable
    {
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "dfaa-tests-" + Guid.NewGuid().ToString("N"));

        private readonly Connection _connection = new Connection();
        private readonly Messenger _messenger = new Messenger();
        private readonly List<object> _sent = new List<object>();
        private readonly IContainer _container;

        static CheckConnectionStatusTaskTests()
        {
            Directory.CreateDirectory(Dir);
            GalsaRio.Common.Constants.ConfigPath = Dir + Path.DirectorySeparatorChar;
            new DeviceIdHelper();
            new Application();
            Application.Current.Resources["FileActivityActionIcons"] = new FileActivityActionIconInfo[0];
            Application.Current.Resources["FileAcitivityActions"] = new FileActivityActionDecription[0];
        }

        public CheckConnectionStatusTaskTests()
        {
            CommonSettings.Reload();
            Configuration.Reload();
            _messenger.Register<ADConnectionErrorMessage>(this, _sent.Add);
            _messenger.Register<ProcessExceptionMessage>(this, _sent.Add);
            _messenger.Register<AuthApiStateChangedMessage>(this, _sent.Add);

            var builder = new ContainerBuilder();
            builder.RegisterInstance(_messenger).As<IMessenger>();
            builder.RegisterInstance(_connection).As<IApiConnectionStatusProvider>().As<INetworkStatusProvider>().As<IAuthApiClient>();
            builder.RegisterModule((IModule)Activator.CreateInstance(Type.GetType("GalsaRio.Log.LoggerModule, GalsaRio.Log", true)));
            builder.RegisterModule<ActiveDirectoryModule>();
            builder.RegisterModule<FileActivityApiModule>();
            _container = builder.Build();
        }

        public void Dispose()
        {
            _container.Dispose();
        }

        private FileActivityItem Run()
        {
            var item = new FileActivityItem();
            _container.Resolve<CheckConnectionStatusTask>(new TypedParameter(typeof(FileActivityItem), item)).ProcessMain();
            return item;
        }

        [Fact]
        public void SignedOutTaskSignsInAgain()
        {
            var item = Run();

            Assert.Equal(1, _connection.SignIns);
            Assert.Equal(FileActivityStatus.Completed, item.Status);
            Assert.Empty(_sent);
        }

        [Fact]
        public void FailedSignInIsSentAsProcessException()
        {
            _connection.Failure = new InvalidOperationException("refused");

            var item = Run();

            Assert.Same(_connection.Failure, Assert.IsType<ProcessExceptionMessage>(Assert.Single(_sent)).Exception);
            Assert.Equal(FileActivityStatus.Completed, item.Status);
        }

        [Fact]
        public void SignedInOrOfflineTaskDoesNotSignIn()
        {
            _connection.IsLoginSuccess = true;
            Run();
            _connection.IsLoginSuccess = false;
            _connection.IsAvailable = false;
            Run();

            Assert.Equal(0, _connection.SignIns);
            Assert.Empty(_sent);
        }

        [Fact]
        public void PcOffTheDomainIsReportedOnceThenShownAsSignInError()
        {
            Configuration.Instance.UserSettings.IsUsingAD = true;

            Run();
            var first = _sent.ToList();
            _sent.Clear();
            Run();

            Assert.Equal(0, _connection.SignIns);
            Assert.False(Assert.IsType<ADConnectionErrorMessage>(first[0]).IsPcJoined);
            Assert.IsType<LoginErrorShowSettingsException>(Assert.IsType<ProcessExceptionMessage>(_sent[0]).Exception);
            Assert.All(new[] { first[1], _sent[1] }, m => Assert.Equal(LoginStatus.Failed_DeviceEnrolment, Assert.IsType<AuthApiStateChangedMessage>(m).LoginStatus));
        }

        /// <summary>
        /// The sign-in state, the network and the sign-in call (025's AuthApiClient in the program).
        /// </summary>
        private class Connection : IApiConnectionStatusProvider, INetworkStatusProvider, IAuthApiClient
        {
            public bool IsLoginSuccess { get; set; }
            public ApiConnectionStatus Status => IsLoginSuccess ? ApiConnectionStatus.LoggedIn : ApiConnectionStatus.LoggedOut;
            public LoginStatus LoginStatus => LoginStatus.Unknown;
            public ProfileModel Profile => null;
            public bool IsAvailable { get; set; } = true;
            public int SignIns { get; private set; }
            public Exception Failure { get; set; }

            public Task<TlsProtocolMode> SetTlsProtocolConnection(TlsProtocolMode tlsProtocol, string url) => throw new NotSupportedException();

            public Task Authenticate(bool forceLogout = false)
            {
                SignIns++;
                return Failure == null ? Task.CompletedTask : Task.FromException(Failure);
            }

            public Task<OauthLoginModel> GetOauthLogin(string providerId) => throw new NotSupportedException();

            public Task<LoginModel> LoginOauth(string csToken, string oauthToken, bool forceLogout = false) => throw new NotSupportedException();
        }
    }
}
