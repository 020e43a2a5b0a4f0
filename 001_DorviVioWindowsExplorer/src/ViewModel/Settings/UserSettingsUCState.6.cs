using Autofac;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.OpenApi;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Soap13;
using DorviVio.Windows.Explorer.Providers;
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
        /// Services for the temporary sign-in container; the handlers and manager are single
        /// instances within that container.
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

            /// <summary>
            /// Returns null on success, otherwise an error message; every exception inside is
            /// caught here and turned into its message, so callers never see a throw.
            /// </summary>
            internal string ApplySettingsChanges( ProgressWindow window, CancellationToken ct, object obj )
            {
                string result = null;
                try
                {
                    if( needRefreshStorages )
                    {
                        Logger.Warn( "{0}{1}Clearing storages...", urlChanged ? "UrlChanged! " : "", userChanged ? "UserChanged! " : "" );

                        // Every configured storage is turned into a Remove change so the sync
                        // service drops all local sites of the old server or user.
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

                        // Resetting to MinValue makes the next config retrieval treat the settings
                        // as never fetched.
                        syncSet.LastConfigRetrieval = DateTime.MinValue;
                    }

                    // A failed logout is only logged so that proxy and login settings below are
                    // still reapplied.
                    try
                    {
                        SoapManager.Instance.Logout();
                    }
                    catch( Exception ex )
                    {
                        Logger.Error( ex );
                    }

                    // Proxy must be set before ReInit so the new session connects through it.
                    SoapManager.Instance.SetUseProxy( cmnSet.Proxy.Type, cmnSet.Proxy.Url, cmnSet.Proxy.UseDefaultCredentials, cmnSet.Proxy.Username, cmnSet.Proxy.PasswordDecrypted );
                    // ReInit gets the storage list as it stands now; after a URL or user change
                    // the old sites have already been removed above.
                    SoapManager.Instance.ReInit( uSet.Url, uSet.UserName, uSet.Password, uSet.IsUsingAD, uSet.IsOAuth, config.Storages.ConvertAll( s => s.ToStorageInfo() ), uSet.ApiVersion );

                    // Carries a TLS error from the previous attempt over into the reinitialised
                    // handler.
                    if( tlsError )
                    {
                        ShareSoapHandler.Instance.SetTlsProtocolErrorThrownLastTime();
                    }

                    // Settings are only refreshed when storages were cleared; otherwise the result
                    // stays null.
                    if( needRefreshStorages )
                    {
                        result = Owner.RefreshSettingsDelegate( window, ct, obj );
                    }
                }
                catch( Exception ex )
                {
                    Logger.Error( ex, "{0}: {1}", ex.GetType().Name, ex.Message );
                    result = ex.Message;
                }
                return result;
            }
        }

        private sealed class ProcessedMarkerOne
        {
            public bool isProcessed;

            internal void MarkItemProcessed( FileActivityItem item )
            {
                isProcessed = true;
            }
        }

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
