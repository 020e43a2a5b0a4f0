/*
 * Holds the bindable state of a user settings view: server address and user name, SSO and OAuth
 * switches, proxy choice and credentials, notification and start-at-logon flags, the list of OAuth
 * login providers and an error text. Many properties read and write a private field directly.
 * Others route their getter or setter through helper methods such as GetRememberPassword,
 * SetDomain or SetOAuthProviders2, so what a setter stores and what a getter returns can come from
 * different places. Change notification is added by the PostSharp and Fody attributes on the class
 * rather than written in the setters. Through INotifyDataErrorInfo the class reports validation
 * state via HasErrors.
 */
#pragma warning disable PRISM0002,CS1998

using CommunityToolkit.Mvvm.Input;
using DorviVio.Desktop.UI.Support;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Preview.Common;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Common;
using GalsaRio.Common.ActiveDirectory;
using GalsaRio.Common.Helpers.DeviceId;
using GalsaRio.Common.Services;
using GalsaRio.Common.Wpf.Interfaces;
using Microsoft.WindowsAPICodePack.Dialogs;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using EasiCloudsApi = DorviVio.Desktop.ApiClient.OpenApi;
#pragma warning restore PRISM0002,CS1998

// ReSharper disable once CheckNamespace
namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class UserSettingsUCState : INotifyDataErrorInfo
    {
        #region private members
        /// <summary>
        /// The placeholder a password box shows for a stored password (never the password itself);
        /// a box still holding it counts as left unchanged.
        /// </summary>
        private static readonly string FAKE_PSWD = "**********";

        private static readonly int DELAY;

        /// <summary>
        /// Callbacks of a System.Threading.Timer run on thread-pool threads, not the UI thread, so
        /// work they do on bound state has to go through the dispatcher.
        /// </summary>
        private Timer _changedTimer;
        #endregion

        #region private members
        /// <summary>
        /// A single static logger shared by all instances and named after this class.
        /// </summary>
        private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        #region 设置页面相关
        /// <summary>
        /// Backing fields for the bound properties below; which property uses which field is set by
        /// the property code, not the field names, e.g. CloseTrigger uses isAutoConnect and
        /// ProxyUrl uses lastAdLoginError.
        /// </summary>
        private bool isAutoConnect = false;
        private bool isAutoStart = false;
        private string pendingUrl;
        private string pendingUsername;
        private string domain;
        private bool isSsoChecked;
        private bool cacheEnabled;
        /// <summary>
        /// Backs IsSSOEnabled, so SSO starts out enabled until the private setter changes it.
        /// </summary>
        private bool isProxyChecked = true;
        private bool isSaveEnabled = false;
        private List<string> proxyTypeList = null;
        private int retryCount = 0;
        private string lastAdLoginError;
        private string lastDorviVioError;
        private bool isRefreshing = true;
        private bool isProvidersLoaded = false;
        private bool autoUpdate = false;
        private bool isNotifying = false;
        /// <summary>
        /// Starts as an empty, non-null collection, so IsOAuthLoginVisible is false until providers
        /// are added or the collection is replaced.
        /// </summary>
        private ObservableCollection<OAuthProviderInfoEx> oAuthProviders = new ObservableCollection<OAuthProviderInfoEx>();
        private bool isLoginInProgress = false;

        private string defaultFolder;

        private bool errorsPresent;

        #endregion

        ///<summary>
        /// The executing application.
        ///</summary>
        private DorviVio.Windows.FileActivity.Interfaces.IApplication _application;

        /// <summary>
        /// Dispatcher for the App.
        /// </summary>
        private Dispatcher _dispatcher;

        /// <summary>
        /// To handle soap request for sharing functions
        /// </summary>
        protected ShareSoapHandler _shareSoapHandler;

        /// <summary>
        /// Created together with the instance, so it exists before any method runs.
        /// </summary>
        private ADConnectionValidator _adConnectionValidator = new ADConnectionValidator();
        private IFileActivityHandler _fileActivityHandler;

        /// <summary>
        /// The common service.
        /// </summary>
        private CommonService commonService;

        /// <summary>
        /// The sync service.
        /// </summary>
        private SyncProvisionService _syncProvisionService;

        /// <summary>
        /// Database handler
        /// </summary>
        private IDbContextHelper _dbContextHelper;

        /// <summary>
        /// The autofac resolver.
        /// </summary>
        private Autofac.ILifetimeScope _resolver;

        private DeviceIdHelper _deviceIdHelper;
        private NetworkStatusService _networkStatusService;

        /// <summary>
        /// The messenger.
        /// </summary>
        private readonly IMessenger _messenger;

        private SoapManager _soapManager;

        private Autofac.ILifetimeScope _oauthScope;
        private IAuthApi _oauthApi;

        private IProxyPasswordSupplier proxyPasswordSupplier;

        private EventHandler<DataErrorsChangedEventArgs> errorsChangedHandler;
        #endregion

        #region ICommand
        private ICommand openCommand;
        private ICommand cancelCommand;
        private ICommand refreshCommand;
        private ICommand loginCommand;
        private ICommand logoutCommand;
        private ICommand browseCommand;
        #endregion

        #region WPF VISUAL DATA BINDING

        /// <summary>
        /// Reads and writes isAutoConnect with no further logic; the class attributes raise the
        /// change notification the view reacts to.
        /// </summary>
        public bool CloseTrigger
        {
            get { return isAutoConnect; }
            set
            {
                isAutoConnect = value;
            }
        }

        /// <summary>
        /// Only this class and its subclasses can change it; the view can only read it.
        /// </summary>
        public bool IsUrlEditable
        {
            get { return isAutoStart; }
            protected set { isAutoStart = value; }
        }

        private IPasswordSupplier passwordSupplier;

        public string Url
        {
            get
            {
                return pendingUrl;
            }
            set
            {
                pendingUrl = value;
            }
        }

        public string Username
        {
            get
            {
                return pendingUsername;
            }
            set
            {
                pendingUsername = value;
            }
        }

        /// <summary>
        /// The getter returns domain unchanged, but the setter goes through SetDomain, so the value
        /// stored may differ from the one assigned.
        /// </summary>
        public string PwdFakeField
        {
            get { return domain; }
            set
            {
                SetDomain(value);
            }
        }

        /// <summary>
        /// The setter and getter use different sources: a write lands in isSsoChecked, while a read
        /// returns GetRememberPassword(), so a written value reads back only if that method takes
        /// isSsoChecked into account.
        /// </summary>
        public bool IsSSO
        {
            get { return GetRememberPassword(); }
            set
            {
                isSsoChecked = value;
            }
        }

        public bool IsOAuth
        {
            get { return cacheEnabled; }
            set
            {
                cacheEnabled = value;
            }
        }

        /// <summary>
        /// Starts true through its field; only code inside this class can change it.
        /// </summary>
        public bool IsSSOEnabled
        {
            get { return isProxyChecked; }
            private set { isProxyChecked = value; }
        }

        public bool IsProxyEnabled
        {
            get { return isSaveEnabled; }
            private set { isSaveEnabled = value; }
        }

        /// <summary>
        /// Read from the UI resources ("ArrayProxyTypes") in this order: no proxy, browser proxy,
        /// custom proxy. An index into this list matches the position of the entry.
        /// </summary>
        private static List<string> sArrayProxyTypes => LoadProxyTypes();

        /// <summary>
        /// Null until set, and setting goes through SetProxyTypes, which decides what proxyTypeList
        /// ends up holding.
        /// </summary>
        public List<string> ProxyTypeItems
        {
            get { return proxyTypeList; }
            private set { SetProxyTypes(value); }
        }

        /// <summary>
        /// A write stores the value in retryCount unchecked, while a read comes from
        /// GetRetryCount(), so range checks against the proxy type list, if any, happen in that
        /// method.
        /// </summary>
        public int ProxyTypeIndex
        {
            get
            {
                return GetRetryCount();
            }
            set
            {
                retryCount = value;
            }
        }

        public string ProxyUrl
        {
            get { return lastAdLoginError; }
            set { lastAdLoginError = value; }
        }

        public string ProxyUsername
        {
            get { return lastDorviVioError; }
            set { lastDorviVioError = value; }
        }

        /// <summary>
        /// Same split as ProxyTypeIndex: writes go to isRefreshing, reads come from
        /// GetIsProxyEnabled().
        /// </summary>
        public bool IsProxyUseDefaultCredentials
        {
            get
            {
                return GetIsProxyEnabled();
            }
            set
            {
                isRefreshing = value;
            }
        }

        /// <summary>
        /// Writes go to isProvidersLoaded; reads come from GetIsProxyAuthEnabled().
        /// </summary>
        public bool IsShowNotifications
        {
            get { return GetIsProxyAuthEnabled(); }
            set
            {
                isProvidersLoaded = value;
            }
        }

        /// <summary>
        /// Writes go to autoUpdate; reads come from GetIsAutoUpdate().
        /// </summary>
        public bool IsAutoStartWhenLogon
        {
            get { return GetIsAutoUpdate(); }
            set
            {
                autoUpdate = value;
            }
        }

        /// <summary>
        /// Only this class and its subclasses can show or hide the refresh settings.
        /// </summary>
        public bool IsRefreshSettingsVisible
        {
            get { return isNotifying; }
            protected set { isNotifying = value; }
        }

        /// <summary>
        /// Each access calls LoadAdLoginError again.
        /// </summary>
        private static string sStringAdLoginError => LoadAdLoginError();


        /// <summary>
        /// Replacing the collection goes through SetOAuthProviders2; IsOAuthLoginVisible is
        /// computed from whatever collection this property then returns.
        /// </summary>
        public ObservableCollection<OAuthProviderInfoEx> Providers 
        { 
            get => oAuthProviders; 
            set
            {
                SetOAuthProviders2(value);
            }
        }

        /// <summary>
        /// Computed on every read: a null or empty collection gives false, a collection with one
        /// provider gives true.
        /// </summary>
        public bool IsOAuthLoginVisible
        {
            get
            {
                return Providers != null && Providers.Count > 0;
            }
        }

        /// <summary>
        /// Backed by isLoginInProgress with no extra logic.
        /// </summary>
        public bool IsLoadingProviders
        {
            get
            {
                return isLoginInProgress;
            }
            set
            {
                isLoginInProgress = value;
            }
        }

        /// <summary>
        /// The getter returns defaultFolder as is, while the setter passes through
        /// SetDefaultFolder.
        /// </summary>
        public string DorviVioError
        {
            get
            {
                return defaultFolder;
            }
            set
            {
                SetDefaultFolder(value);
            }
        }
        #endregion

        #region INotifyDataErrorInfo

        /// <summary>
        /// Read-only here: it changes only where code in this class writes errorsPresent.
        /// </summary>
        public bool HasErrors
        {
            get { return errorsPresent; }
        }
        #endregion

        /// <summary>
        /// Excluded from change notification by both the Fody and the PostSharp attribute; each
        /// access calls GetDownloadsDb.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        protected DorviVio.Windows.LocalStore.DownloadsDbContext DownloadsDb => GetDownloadsDb();

        /// <summary>
        /// The root path.
        /// </summary>
        protected string RootPath => GetRootPath();

        /// <summary>
        /// Kept out of change notification like DownloadsDb; reads and writes go through
        /// GetPassword2 and SetPassword, not a backing field.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        protected string Password { get => GetPassword2(); set => SetPassword(value); }

        protected IView view;
    }
}
