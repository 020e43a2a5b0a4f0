/*
 * Checks and then stores the user's server and proxy settings in two stages. SignIn tries the
 * typed values against the server inside a separate dependency scope built on a throwaway
 * Configuration, puts the shared stored URL back afterwards, and records any failure text in
 * DorviVioError. StoreSettings then writes the same values into the shared UserSettings and
 * CommonSettings, saves them, announces the change, and hands a RefreshSettingsContext the rest.
 * That context clears local sync data when the server or user changed, reconnects the shared
 * SoapManager, and refreshes. In both stages a box still holding FAKE_PSWD keeps the stored
 * password.
 */
using Autofac;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.OpenApi;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Soap13;
using DorviVio.Windows.Explorer.Providers;
using DorviVio.Windows.Explorer.Tasks.Settings;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common.Wpf.Utils;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.ComponentModel;
using System.Threading;
using ShareSoapHandler = DorviVio.Windows.Common.Soap.ShareSoapHandler;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    public partial class UserSettingsUCState : INotifyDataErrorInfo
    {
        /// <summary>
        /// Signs in with the typed URL, user name, password and proxy in a scope of their own
        /// (RunWithTempConfig), through LoginTask's step, so a refused sign-in leaves the app's
        /// handlers and stored settings as they are; its reason is left in DorviVioError. Save runs
        /// it in a progress window.
        /// </summary>
        public bool SignIn( ProgressWindow window, CancellationToken ct, object parameter )
        {
            var settings = Configuration.Instance.UserSettings;
            var commonSettings = CommonSettings.Instance;
            // When the box holds FAKE_PSWD, the stored password is sent instead. A null box is
            // compared as empty text, so null itself is passed on.
            var pswd = ( Password ?? "" ).Equals( FAKE_PSWD ) ? settings.Password : Password;
            var proxyPswd = ( ProxyPassword ?? "" ).Equals( FAKE_PSWD ) ? commonSettings.Proxy.PasswordDecrypted : ProxyPassword;
            // UserSettings keeps its URL in CommonSettings, so the stored one is put back afterwards.
            var storedUrl = commonSettings.Url;
            // The typed values go into a fresh Configuration, so nothing in Configuration.Instance
            // is assigned during the attempt.
            var tempConfig = new Configuration();
            tempConfig.UserSettings.Url = Url?.Trim() ?? "";
            tempConfig.UserSettings.UserName = Username?.Trim() ?? "";
            tempConfig.UserSettings.Password = pswd;
            try
            {
                using( var scope = RunWithTempConfig( tempConfig ) )
                {
                    // Both handlers come from the scope, so the sign-in goes through the scope's
                    // own share handler linked to the scope's own AD handler.
                    scope.Resolve<ShareSoapHandler>().AdSoapHandler = scope.Resolve<AdSoapHandler>();
                    var soapManager = scope.Resolve<SoapManager>();
                    soapManager.SetUseProxy( (SoapProxyType)ProxyTypeIndex, ProxyUrl?.Trim(), IsProxyUseDefaultCredentials, ProxyUsername?.Trim(), proxyPswd );
                    // The storage list is null here, while ApplySettingsChanges passes the
                    // configured storages. The API version still comes from the stored settings.
                    soapManager.ReInit( tempConfig.UserSettings.Url, tempConfig.UserSettings.UserName, pswd, IsSSO, IsOAuth, null, settings.ApiVersion );
                    var loginTask = new LoginTask( soapManager, false, false );
                    var signedIn = loginTask.LoginProgressTask( window, ct, parameter );
                    // On failure the task's own message wins. The SoapManager's UI message is used
                    // only when the task's message is null.
                    DorviVioError = signedIn ? "" : loginTask.ErrorMessage ?? soapManager.LoginErrorMessageForUI;
                    return signedIn;
                }
            }
            finally
            {
                // This runs on success, on a refused sign-in and on any exception, cancellation
                // included.
                commonSettings.Url = storedUrl;
            }
        }

        /// <summary>
        /// Stores what was signed in to where the app reads it at start (UserSettings and
        /// CommonSettings, saved with Configuration), tells the credentials provider, then applies it
        /// to the app's handlers (ApplySettingsChanges), which clears the drives of another server or
        /// user. Returns the error met in applying, or null.
        /// </summary>
        public string StoreSettings( ProgressWindow window, CancellationToken ct, object parameter )
        {
            var context = new RefreshSettingsContext { Owner = this, config = Configuration.Instance, syncSet = SyncStateSettings.Instance, cmnSet = CommonSettings.Instance };
            var uSet = context.uSet = context.config.UserSettings;
            var url = Url?.Trim() ?? "";
            var userId = Username?.Trim() ?? "";
            var pswd = Password ?? "";
            var proxyPswd = ProxyPassword ?? "";
            context.urlChanged = !url.Equals( uSet.Url, StringComparison.InvariantCultureIgnoreCase );
            // Switching SSO on or off always counts as a user change. With SSO on and unchanged,
            // the user name is ignored. Otherwise the names are compared case-sensitively, with a
            // null stored name read as empty.
            context.userChanged = IsSSO != uSet.IsUsingAD || !IsSSO && !userId.Equals( uSet.UserName ?? "" );
            context.needRefreshStorages = context.urlChanged || context.userChanged;
            // This is read before ApplySettingsChanges logs out and calls ReInit, so the TLS error
            // state can be set again afterwards.
            context.tlsError = ShareSoapHandler.Instance.LoginStatus == ShareLoginStatus.TlsProtocolError;

            uSet.Url = url;
            uSet.IsUsingAD = IsSSO;
            uSet.UserName = userId;
            // The placeholder means no new password was typed, so the stored one stays.
            if( !pswd.Equals( FAKE_PSWD ) )
                uSet.Password = pswd;
            uSet.ShowNotifications = IsShowNotifications;
            uSet.ShowMainWindow = IsAutoStartWhenLogon;
            context.cmnSet.Proxy.Type = (SoapProxyType)ProxyTypeIndex;
            context.cmnSet.Proxy.Url = ProxyUrl?.Trim();
            context.cmnSet.Proxy.UseDefaultCredentials = IsProxyUseDefaultCredentials;
            context.cmnSet.Proxy.Username = ProxyUsername?.Trim();
            if( !proxyPswd.Equals( FAKE_PSWD ) )
                context.cmnSet.Proxy.PasswordDecrypted = proxyPswd;
            // Saving comes before the message and the apply step, so the new values are on disk
            // even if applying fails.
            Configuration.Save();
            _messenger.Send( new UserSettingsChangedMessage( uSet ) );

            return context.ApplySettingsChanges( window, ct, parameter );
        }

        /// <summary>
        /// These registrations supply the SOAP handlers, SoapManager, HTTP factory,
        /// ApiDrivesProvider, the given Configuration, credentials store and messenger. Each type
        /// registered as SingleInstance is created once per container and then shared by everything
        /// that resolves it there.
        /// </summary>
        private sealed class ServiceRegistrations
        {
            public Configuration tempConfig;
            public CredentialsProvider _creds;
            public GalaSoft.MvvmLight.Messaging.Messenger messenger;

            internal void RegisterServices( ContainerBuilder builder )
            {
                builder.RegisterType<AdSoapHandler>().SingleInstance();
                builder.RegisterType<ShareSoapHandler>().SingleInstance();
                builder.RegisterType<SoapManager>().SingleInstance();

                builder.RegisterHttpFactory();
                builder.RegisterInstance( tempConfig );
                builder.RegisterInstance( _creds ).As<ICredentialsStore>();
                builder.RegisterInstance( messenger ).As<IMessenger>();
                builder.RegisterType<ApiDrivesProvider>().SingleInstance();
            }
        }

        /// <summary>
        /// Holds what StoreSettings worked out before it overwrote the settings: the change flags
        /// and the TLS state. It also holds the settings objects, so ApplySettingsChanges can act
        /// on the old state and the new one.
        /// </summary>
        private sealed class RefreshSettingsContext
        {
            public UserSettingsUCState Owner;
            public bool needRefreshStorages;
            public bool urlChanged;
            public bool userChanged;
            public Configuration config;
            public SyncStateSettings syncSet;
            public CommonSettings cmnSet;
            public UserSettings uSet;
            public bool tlsError;

            internal string ApplySettingsChanges( ProgressWindow window, CancellationToken ct, object obj )
            {
                string result = null;
                try
                {
                    if( needRefreshStorages )
                    {
                        Logger.Warn( "{0}{1}Clearing storages...", urlChanged ? "UrlChanged! " : "", userChanged ? "UserChanged! " : "" );

                        // Every configured storage becomes a Remove change, and each one is logged
                        // before the whole list is applied in one call.
                        var changes = config.Storages.ConvertAll( s =>
                        {
                            var change = s.ToStorageChangeInfo( StorageChangeAction.Remove, null );
                            Logger.Warn( " ---- {0}", change );
                            return change;
                        } );
                        Owner._syncProvisionService.ApplyChangesSites( changes );

                        DownloadsDbContext downloadsDb = Owner.DownloadsDb;
                        downloadsDb.RemoveAllSyncOptions();
                        downloadsDb.RemoveAllFolderSettings();
                        downloadsDb.RemoveAllConflictFiles();

                        // Setting this to DateTime.MinValue makes the last configuration retrieval
                        // look as old as possible.
                        syncSet.LastConfigRetrieval = DateTime.MinValue;
                    }

                    // A failed logout is only logged, so the proxy and ReInit calls below still
                    // run.
                    try
                    {
                        SoapManager.Instance.Logout();
                    }
                    catch( Exception ex )
                    {
                        Logger.Error( ex );
                    }

                    SoapManager.Instance.SetUseProxy( cmnSet.Proxy.Type, cmnSet.Proxy.Url, cmnSet.Proxy.UseDefaultCredentials, cmnSet.Proxy.Username, cmnSet.Proxy.PasswordDecrypted );
                    // The shared SoapManager is reinitialised from the saved settings, not from
                    // the form fields.
                    SoapManager.Instance.ReInit( uSet.Url, uSet.UserName, uSet.Password, uSet.IsUsingAD, uSet.IsOAuth, config.Storages.ConvertAll( s => s.ToStorageInfo() ), uSet.ApiVersion );

                    if( tlsError )
                    {
                        ShareSoapHandler.Instance.SetTlsProtocolErrorThrownLastTime();
                    }

                    // The refresh runs only after a URL or user change. Otherwise result stays
                    // null.
                    if( needRefreshStorages )
                    {
                        result = Owner.RefreshSettingsDelegate( window, ct, obj );
                    }
                }
                catch( Exception ex )
                {
                    // Any exception from the steps above is logged, and its message is returned to
                    // the caller as the error.
                    Logger.Error( ex, "{0}: {1}", ex.GetType().Name, ex.Message );
                    result = ex.Message;
                }
                return result;
            }
        }

        /// <summary>
        /// Sets isProcessed to true once MarkItemProcessed is called. The item argument is not
        /// read.
        /// </summary>
        private sealed class ProcessedMarkerOne
        {
            public bool isProcessed;

            internal void MarkItemProcessed( FileActivityItem item )
            {
                isProcessed = true;
            }
        }

        /// <summary>
        /// Behaves the same as ProcessedMarkerOne, but through MarkItemDone: any call sets
        /// isProcessed to true, and the item argument is not read.
        /// </summary>
        private sealed class ProcessedMarkerTwo
        {
            public bool isProcessed;

            internal void MarkItemDone( FileActivityItem item )
            {
                isProcessed = true;
            }
        }
    }
}
