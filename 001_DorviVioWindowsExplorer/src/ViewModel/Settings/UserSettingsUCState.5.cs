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

    using DorviVio.DomainModels;
    using DorviVio.Windows.Common;
    using DorviVio.Windows.Common.Data;
    using DorviVio.Windows.Common.Services;
    using DorviVio.Windows.Common.Soap;
    using DorviVio.Windows.Explorer.Data;
    using DorviVio.Windows.Explorer.Data.Services;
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

    using MvvmLight.Messaging;
    
    using PostSharp.Patterns.Contracts;
    using PostSharp.Patterns.Model;
    using PostSharp.Patterns.Diagnostics;

    using Telerik.Windows.Controls;

    using Version = System.Version;

    /// <summary>
    /// The user settings controller
    /// </summary>
    public partial class UserSettingsUCState : INotifyDataErrorInfo
    {
        private CommonService _commonService { get; set; }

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

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception is logged, and the task should continue.")]
        [Log(Level = LogLevel.Trace)]
        public void SetOAuthProvidersExec(object obj)
        {
            // A fresh SoapManager is resolved from the lifetime scope here, rather than using the
            // injected _soapManager field.
            SoapManager soapMgr = _resolver.Resolve<SoapManager>();
            var v = soapMgr.CheckWSVersion();
            // Provider lookup needs web service version 7.3 or later; a null version, any major
            // below 7, or 7.0 to 7.2 leaves the provider list untouched.
            if (v == null || v.Major < 7 || (v.Major == 7 && v.Minor < 3))
            {
                return;
            }

            soapMgr.GetOAuthProvidersAsync();
            // The providers are read from the handler's OAuthProvidersSoapResult task; Result
            // blocks the calling thread until that task completes.
            var res = soapMgr.SoapHandler.OAuthProvidersSoapResult;
            var x = res.Result;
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

                var smgr = this._resolver.Resolve<SoapManager>();

                // The login info request runs on a worker thread so the UI stays responsive; the
                // browser dialog that follows is shown back on the calling context.
                var loginInfo = await Task.Run(() => smgr.GetOAuthLogin(this.currentUserSettings.Email, provider.ProviderId));
                var browserVm = new OAuthBrowserVM(loginInfo);
                if (browserVm.ShowFormDialog())
                {
                    // The token is stored as "kind:value", joining the token kind name and the
                    // token value with a colon.
                    string values = $"{browserVm.OAuthLoginInfo.TokenValueKind.ToString()}:{ browserVm.OAuthLoginInfo.TokenValue}";
                    // Only a confirmed dialog reaches this point; the server copy is written
                    // first, then the local copy, and both use the same token string.
                    smgr.UpdateUserOAuth2(this.currentUserSettings.Email, provider.ProviderId, values);
                    // The local record takes the email returned by the OAuth login, while the
                    // server update uses the email from the current settings.
                    _dbContextHelper.UpdateLocalUserOauthToken(UserPASymmEncryption.TokenType.OAuth2Provider, values, browserVm.OAuthLoginInfo.Email, currentUserSettings.USerId);
                    // The provider is shown as "ProviderName - TenantName".
                    this.currentUserSettings.OAuthProvider = provider.ProviderName + " - " + provider.TenantName;
                    // This save is not awaited, so the handler returns before the settings are
                    // persisted.
                    this.SaveSettingsChangesAsync(false, null);
                }
            }
            catch (Exception e)
            {
                ErrorManager.HandleException(e);
            }
        }
    }
}
