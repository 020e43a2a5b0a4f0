using System;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Providers;
using DorviVio.Windows.Explorer.ViewModel.Activation;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.Sync.Services;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Wpf.Interfaces;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The first sign-in of the activation window, as its Save runs it past the progress windows:
    /// SignIn with what was typed against the SOAP answerer on this machine, then StoreSettings;
    /// what the start reads (the settings files, the credentials provider) is checked afterwards.
    /// </summary>
    [Collection("Program")]
    public class SignInTests : IDisposable
    {
        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;
        private readonly TypedPasswords _typed = new TypedPasswords();
        private readonly ActivationWindowState _state;

        public SignInTests(ProgramHost host)
        {
            NotConfigured();
            SignInChecks(_server);
            _scope = SettingsScope(host, _typed);
            _state = Make<ActivationWindowState>(_scope);
            _state.Url = _server.BaseUrl;
            _state.Username = "jdoe";
            _typed.Password = "typed-secret";
        }

        public void Dispose()
        {
            _scope.Dispose();
            _server.Dispose();
        }

        /// <summary>
        /// Not configured yet: no server, no user, no drives (the start opens the activation window).
        /// </summary>
        internal static void NotConfigured()
        {
            CommonSettings.Instance.Url = "";
            var settings = Configuration.Instance.UserSettings;
            settings.UserName = null;
            settings.Password = null;
            // The present settings' default: once signed in, the address follows the server's policy.
            settings.EditableWS = false;
            Configuration.Instance.Storages.Clear();
            Configuration.Save();
            System.Windows.Application.Current.Resources["ArrayProxyTypes"] = new[] { "none", "browser", "custom" };
        }

        /// <summary>
        /// As ActivationWindow (and the settings page) make their view model: from a scope holding
        /// the window's settings control (the password boxes), with what a test adds.
        /// </summary>
        internal static ILifetimeScope SettingsScope(ProgramHost host, TypedPasswords typed, Action<ContainerBuilder> register = null) =>
            host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterType<ActivationWindowState>();
                builder.RegisterType<SyncProvisionService>();
                builder.RegisterInstance(typed).As<IPasswordSupplier>().As<IProxyPasswordSupplier>();
                register?.Invoke(builder);
            });

        /// <summary>
        /// The view model from that scope; no activity queue runs in this host.
        /// </summary>
        internal static T Make<T>(ILifetimeScope scope) => scope.Resolve<T>(new TypedParameter(typeof(IView), null),
            new TypedParameter(typeof(System.Windows.Threading.Dispatcher), null),
            new TypedParameter(typeof(DorviVio.Windows.Sync.Interfaces.IFileActivityHandler), null));

        [Fact]
        public void An_accepted_sign_in_stores_the_typed_url_user_and_password_where_the_start_reads_them()
        {
            _server.On("share.asmx", "Login", Ok("Login", "<Result>6f9619ff-8b86-d011-b42d-00cf4fc964ff</Result>"));
            // The credentials provider the program's container made while nothing was configured.
            var credentials = new CredentialsProvider(Configuration.Instance, Messenger.Default);
            Assert.True(_state.IsUrlEditable);

            Assert.True(_state.SignIn(null, CancellationToken.None, null));
            _state.StoreSettings(null, CancellationToken.None, null);

            Assert.Contains("typed-secret", _server.Requests.Single(r => r.Action == "Login").Text);
            Assert.Equal(_server.BaseUrl, credentials.Url);
            Assert.Equal("jdoe", credentials.Credentials.UserName);
            Assert.Equal("typed-secret", credentials.Credentials.Password);
            Messenger.Default.Unregister(credentials);
            CommonSettings.Reload();
            Configuration.Reload();
            var settings = Configuration.Instance.UserSettings;
            Assert.True(settings.IsConfigured);
            Assert.Equal(_server.BaseUrl, settings.Url);
            Assert.Equal("jdoe", settings.UserName);
            Assert.Equal("typed-secret", settings.Password);
            Assert.False(Make<ActivationWindowState>(_scope).IsUrlEditable);
        }

        [Fact]
        public void A_refused_sign_in_stores_nothing()
        {
            _server.On("share.asmx", "Login", Answer("Login", "<ResultCode>-97</ResultCode><ErrorMessage>Invalid password</ErrorMessage>"));
            // The program's text for that answer (024's LocaleStrings.xaml, which the stand-in
            // resource dictionary does not load).
            new LocaleStrings(new System.Windows.ResourceDictionary { ["LoginStatusInvalidPassword"] = "The user name or password is not correct." });

            Assert.False(_state.SignIn(null, CancellationToken.None, null));

            Assert.Equal("The user name or password is not correct.", _state.DorviVioError);
            Assert.Equal("", CommonSettings.Instance.Url);
            CommonSettings.Reload();
            Configuration.Reload();
            Assert.False(Configuration.Instance.UserSettings.IsConfigured);
            Assert.Null(Configuration.Instance.UserSettings.Password);
        }

        /// <summary>
        /// The settings control's password boxes, as typed.
        /// </summary>
        internal class TypedPasswords : IPasswordSupplier, IProxyPasswordSupplier
        {
            public string Password = "";
            public string ProxyPassword = "";
            public event Action PasswordChanged;
            public event Action ProxyPasswordChanged;
            public string GetPassword() => Password;
            public void SetPassword(string value) { Password = value ?? ""; PasswordChanged?.Invoke(); }
            public string GetProxyPassword() => ProxyPassword;
            public void SetProxyPassword(string value) { ProxyPassword = value ?? ""; ProxyPasswordChanged?.Invoke(); }
        }
    }
}
