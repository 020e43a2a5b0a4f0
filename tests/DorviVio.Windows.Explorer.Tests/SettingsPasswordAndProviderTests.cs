using System;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.ViewModel.Activation;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.FileActivity.Tests;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The settings page and the first sign-in's window, their view models made as their windows
    /// make them (a scope holding the password boxes), against the SOAP answerer on this machine.
    /// A save runs as Save runs it past its progress windows: SignIn with what the page holds, then
    /// StoreSettings; the settings files are read back afterwards.
    /// </summary>
    [Collection("Program")]
    public class SettingsPasswordAndProviderTests : IDisposable
    {
        private const string Token = "6f9619ff-8b86-d011-b42d-00cf4fc964ff";

        private readonly LocalServer _server = new LocalServer();
        private readonly SignInTests.TypedPasswords _typed = new SignInTests.TypedPasswords();
        private readonly ILifetimeScope _scope;

        public SettingsPasswordAndProviderTests(ProgramHost host)
        {
            System.Windows.Application.Current.Resources["ArrayProxyTypes"] = new[] { "none", "browser", "custom" };
            _scope = SignInTests.SettingsScope(host, _typed, builder => builder.RegisterType<UserSettingsUCState>());
        }

        public void Dispose()
        {
            _scope.Dispose();
            _server.Dispose();
            // The other tests reach their answerers directly.
            CommonSettings.Instance.Proxy.Type = SoapProxyType.Auto;
            CommonSettings.Save();
            DorviVio.Windows.Common.SoapManager.Instance.SetUseProxy(SoapProxyType.Auto, null, false, null, null);
        }

        /// <summary>
        /// Signed in as jdoe with the password "secret", through a custom proxy with the password
        /// "ppass"; the settings page is opened on that.
        /// </summary>
        private UserSettingsUCState OpenSettings()
        {
            CommonSettings.Instance.Url = _server.BaseUrl;
            var proxy = CommonSettings.Instance.Proxy;
            proxy.Type = SoapProxyType.UseCustomProxy;
            proxy.Url = "http://proxy.example:8080";
            proxy.UseDefaultCredentials = false;
            proxy.Username = "pu";
            proxy.PasswordDecrypted = "ppass";
            CommonSettings.Save();
            var settings = Configuration.Instance.UserSettings;
            settings.UserName = "jdoe";
            settings.Password = "secret";
            Configuration.Save();
            // Read back as the start reads them.
            CommonSettings.Reload();
            Configuration.Reload();

            SignInChecks(_server).On("share.asmx", "Login", Ok("Login", $"<Result>{Token}</Result>"));
            return SignInTests.Make<UserSettingsUCState>(_scope);
        }

        private void Save(UserSettingsUCState state)
        {
            Assert.True(state.SignIn(null, CancellationToken.None, null), state.DorviVioError);
            Assert.Null(state.StoreSettings(null, CancellationToken.None, null));
            CommonSettings.Reload();
            Configuration.Reload();
        }

        [Fact]
        public void A_save_keeps_the_stored_passwords_the_boxes_leave_untouched_and_stores_a_typed_one()
        {
            var state = OpenSettings();
            Assert.False(string.IsNullOrEmpty(_typed.Password));
            Assert.False(string.IsNullOrEmpty(_typed.ProxyPassword));

            state.ProxyUrl = "http://proxy2.example:8080";
            Save(state);

            Assert.Contains(">secret<", _server.Requests.Single(r => r.Action == "Login").Text);
            Assert.Equal("secret", Configuration.Instance.UserSettings.Password);
            Assert.Equal("http://proxy2.example:8080", CommonSettings.Instance.Proxy.Url);
            Assert.Equal("ppass", CommonSettings.Instance.Proxy.PasswordDecrypted);

            _typed.SetPassword("new-secret");
            Save(state);

            Assert.Contains(">new-secret<", _server.Requests.Last(r => r.Action == "Login").Text);
            Assert.Equal("new-secret", Configuration.Instance.UserSettings.Password);
            Assert.Equal("ppass", CommonSettings.Instance.Proxy.PasswordDecrypted);
        }

        [Fact]
        public void The_first_sign_ins_provider_lookup_asks_the_typed_address()
        {
            // Not configured yet: the app's handlers have no server.
            CommonSettings.Instance.Url = "";
            CommonSettings.Instance.Proxy.Type = SoapProxyType.Auto;
            CommonSettings.Save();
            var state = SignInTests.Make<ActivationWindowState>(_scope);
            // No provider is listed: a provider's logo is decoded into a WPF bitmap, which Mono
            // can't freeze.
            _server.On("dorviviows.asmx", "GetVersion", Answer("GetVersion", "7.3.1.15"))
                   .On("share.asmx", "GetOAuthProviders", Ok("GetOAuthProviders", "<Result />"));

            state.Url = _server.BaseUrl;
            state.SetOAuthProvidersCommand.Execute(null);

            var lookup = Assert.Single(_server.Requests, r => r.Action == "GetOAuthProviders");
            Assert.Contains("<DeviceID>", lookup.Text);
            Assert.Empty(state.Providers);
            // The lookup leaves the stored (empty) address as it was.
            Assert.Equal("", CommonSettings.Instance.Url);
        }
    }
}
