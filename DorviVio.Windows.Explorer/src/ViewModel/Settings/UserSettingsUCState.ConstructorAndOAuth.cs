namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
	using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Security;
    using System.Threading.Tasks;
    using System.Windows.Threading;

    using Autofac;

    using DorviVio.Windows.Common;
    using DorviVio.Windows.Common.Data;
    using DorviVio.Windows.Common.Services;
    using DorviVio.Windows.Common.Soap;
	using DorviVio.Windows.Explorer.Interfaces;
    using DorviVio.Windows.Explorer.Resources;
    using DorviVio.Windows.FileActivity.Interfaces;
    using DorviVio.Windows.LocalStore;
    using DorviVio.Windows.Sync.Interfaces;
    using DorviVio.Windows.Sync.Services;

    using GalsaRio.Common.ActiveDirectory;
    using GalsaRio.Common.Helpers.DeviceId;
    using GalsaRio.Common.Services;
    using GalsaRio.Common.Wpf.Interfaces;

    using GalaSoft.MvvmLight.Messaging;
    
    using PostSharp.Patterns.Model;
    using PostSharp.Patterns.Diagnostics;

    using Telerik.Windows.Controls;

    using Version = System.Version;

    /// <summary>
    /// The user settings controller
    /// </summary>
    public partial class UserSettingsUCState : INotifyDataErrorInfo
    {

        /// <summary>
        /// Initializes a new instance of the UserSettingsUCState class.
        /// </summary>
        /// <param name="view">The view</param>
        /// <param name="application">The application</param>
        /// <param name="dispatcher">The dispatcher</param>
        /// <param name="passwordSupplier">ChangePassword password supplier.</param>
        /// <param name="proxyPasswordSupplier">ChangePassword proxy password supplier</param>
        /// <param name="fileActivityHandler">The file activity handler</param>
        /// <param name="shareSoapHandler">The share SOAP handler</param>
        /// <param name="commonService">The common service</param>
        /// <param name="syncProvisionService">The synchronize provision service</param>
        /// <param name="adConnectionValidator">Provides ActiveDirectory connection validation services</param>
        /// <param name="dbContextHelper">DbContext helper to post to the sql database</param>
        /// <param name="messenger">The message pump</param>
        public UserSettingsUCState(
            IView view,
            IApplication application,
            Dispatcher dispatcher,
            IPasswordSupplier passwordSupplier,
            IProxyPasswordSupplier proxyPasswordSupplier,
            IFileActivityHandler fileActivityHandler,
            ShareSoapHandler shareSoapHandler,
            CommonService commonService,
            SyncProvisionService syncProvisionService,
            ADConnectionValidator adConnectionValidator,
            IDbContextHelper dbContextHelper,
            DeviceIdHelper deviceIdHelper,
            NetworkStatusService networkStatusService,
            DorviVio.Windows.Common.SoapManager soapManager,
            IMessenger messenger,
            ILifetimeScope resolver)
        {
            this.view = view;

            this.passwordSupplier = passwordSupplier;

            this.proxyPasswordSupplier = proxyPasswordSupplier;

            _application = application;

            _dispatcher = dispatcher;

            _fileActivityHandler = fileActivityHandler;

            _shareSoapHandler = shareSoapHandler;

            _commonService = commonService;

            _syncProvisionService = syncProvisionService;

            _adConnectionValidator = adConnectionValidator;

            _dbContextHelper = dbContextHelper;

            _deviceIdHelper = deviceIdHelper;

            _networkStatusService = networkStatusService;

            _soapManager = soapManager;

            _messenger = messenger;

            _resolver = resolver;

            // Either password supplier may be null; change events are only subscribed when a
            // supplier is present.
            if (passwordSupplier != null)
            {
                passwordSupplier.PasswordChanged += this.PasswordSupplier_PasswordChanged;
            }

            if (proxyPasswordSupplier != null)
            {
                proxyPasswordSupplier.ProxyPasswordChanged += this.ProxyPasswordSupplier_ProxyPasswordChanged;
            }

            this.LoadedCommand = new DelegateCommand(this.Loaded);
            this.CancelCommand = new DelegateCommand(this.Cancel);
            this.SaveCommand = new DelegateCommand(this.SaveAsync);


            this.RefreshSettingsCommand = new DelegateCommand(this.RefreshSettings);
            OAuthLoginCommand = new DelegateCommand(OAuthLogin);
            SetOAuthProvidersCommand = new DelegateCommand(SetOAuthProvidersExec);

            // Initialize runs last, after all services and commands are assigned.
            this.Initialize();
        }

        /// <summary>
        /// The scope of the typed address that the last provider lookup ran in; OAuthLogin goes on
        /// in it.
        /// </summary>
        private ILifetimeScope _oAuthScope;

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception is logged, and the task should continue.")]
        [Log(Level = LogLevel.Trace)]
        public void SetOAuthProvidersExec(object obj)
        {
            // The lookup asks the typed address (and proxy) through handlers of its own
            // (RunWithTempConfig), as SignIn does: the app's have no address before the first
            // sign-in. UserSettings keeps its URL in CommonSettings, so the stored one is put back.
            var commonSettings = DorviVio.Windows.Common.Config.CommonSettings.Instance;
            var storedUrl = commonSettings.Url;
            var tempConfig = new DorviVio.Windows.Common.Config.Configuration();
            tempConfig.UserSettings.Url = Url?.Trim() ?? "";
            _oAuthScope?.Dispose();
            _oAuthScope = RunWithTempConfig(tempConfig);
            var shareSoapHandler = _oAuthScope.Resolve<ShareSoapHandler>();
            shareSoapHandler.AdSoapHandler = _oAuthScope.Resolve<AdSoapHandler>();
            SoapManager soapMgr = _oAuthScope.Resolve<SoapManager>();
            var proxyPswd = (ProxyPassword ?? "").Equals(FAKE_PSWD) ? commonSettings.Proxy.PasswordDecrypted : ProxyPassword;
            shareSoapHandler.SetUseProxy((SoapProxyType)ProxyTypeIndex, ProxyUrl?.Trim(), IsProxyUseDefaultCredentials, ProxyUsername?.Trim(), proxyPswd);
            shareSoapHandler.Init(tempConfig.UserSettings.Url);
            Version v;
            try
            {
                v = soapMgr.CheckWSVersion();
            }
            finally
            {
                commonSettings.Url = storedUrl;
            }
            // Provider lookup needs web service version 7.3 or later; a null version, any major
            // below 7, or 7.0 to 7.2 leaves the provider list untouched.
            if (v == null || v.Major < 7 || (v.Major == 7 && v.Minor < 3))
            {
                return;
            }

            // The providers are read from the share handler's OAuth configuration task; Result
            // blocks the calling thread until that task completes.
            var res = shareSoapHandler.GetOAuthConfig();
            var x = res.Result?.Result;
            // A null result adds nothing, so providers added by earlier runs stay as they are.
            if (x == null)
                return;
            // Each call appends through AddProvider, so running the command more than once can add
            // the same providers again.
            x.ToList().ForEach(AddProvider);
        }

        [Log(Level = LogLevel.Trace)]
        public async void OAuthLogin(object obj)
        {
            try
            {
                // The command parameter is expected to be an OAuthProviderInfoEx; any other value
                // makes provider null and ends in the catch below.
                var provider = obj as OAuthProviderInfoEx;

                // The login info request runs on a worker thread so the UI stays responsive; the
                // browser dialog that follows is shown back on the calling context. The info holds
                // the provider's login page and the page it reaches once signed in.
                // The sign-in goes on with the lookup's share handler, at the typed address, which
                // holds the key the providers were asked with.
                var shareSoapHandler = _oAuthScope.Resolve<ShareSoapHandler>();
                var loginInfo = await Task.Run(() => shareSoapHandler.GetOAuthLogin(provider));
                var browserWindow = new DorviVio.Windows.Explorer.Windows.OAuthLoginWindow(loginInfo.LoginUrl, loginInfo.SuccessUrl) { Owner = view?.Window };
                if (browserWindow.ShowDialog() == true)
                {
                    // The browser's login cookie is the token the server completes the OAuth
                    // login with.
                    loginInfo.Token = browserWindow.OAuthCookie;
                    await Task.Run(() => shareSoapHandler.CompleteOAuthLogin(loginInfo.Token));
                    // The account signs in through OAuth from now on; the setting is saved at once.
                    DorviVio.Windows.Common.Config.CommonSettings.Instance.UpdateSettings(config =>
                    {
                        config.IsOAuth = true;
                        return true;
                    });
                    this.IsOAuth = true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                view?.ShowMessageBox(e.Message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
