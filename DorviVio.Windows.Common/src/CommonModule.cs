/*
 * Wires this library's services into an Autofac container. DeviceIdHelper, CommonService and
 * ApiDrivesProvider are registered as single shared instances. Each API interface is registered
 * with a lambda that reads the matching property of the SoapManager singleton. The handler classes
 * are registered by type with Autofac's default per-dependency lifetime, so each resolve builds a
 * new handler. None of these resolve unless the module is passed to
 * ContainerBuilder.RegisterModule before the container is built.
 */
using Autofac;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap13;
using GalsaRio.Common.Helpers.DeviceId;

namespace DorviVio.Windows.Common
{
    public class CommonModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<DeviceIdHelper>()
             .SingleInstance();

            builder.RegisterType<CommonService>()
                .SingleInstance();

            // SoapManager Instance implements IApiVersionProvider
            builder.Register<IApiVersionProvider>(c => SoapManager.Instance);

            // Register SoapManager instances by interface
            builder.Register<IApiDrivesProvider>(c => SoapManager.Instance.ApiDrivesProvider);
            // These lambdas use Autofac's default per-dependency lifetime, so they run on every
            // resolve. Each one returns whatever object the SoapManager property holds at that
            // moment, not one captured when the container was built.
            builder.Register<IAuthApi>(c => SoapManager.Instance.AuthApi);
            builder.Register<IUserApi>(c => SoapManager.Instance.UserApi);
            builder.Register<IFileVersionsApi>(c => SoapManager.Instance.FileVersionsApi);
            builder.Register<IDriveFilesApi>(c => SoapManager.Instance.DriveFilesApi);
            builder.Register<IShareApi>(c => SoapManager.Instance.ShareApi);
            builder.Register<IFileRequestApi>(c => SoapManager.Instance.FileRequestApi);
            builder.Register<IManageApi>(c => SoapManager.Instance.ManageApi);
            builder.Register<IUpdatesApi>(c => SoapManager.Instance.UpdateApi);
            builder.Register<IFavoritesApi>(c => SoapManager.Instance.FavoritesApi);
            builder.Register<IHistoryApi>(c => SoapManager.Instance.HistoryApi);
            builder.Register<IMonitorApi>(c => SoapManager.Instance.MonitorApi);
            builder.Register<ICheckedOutApi>(c => SoapManager.Instance.CheckedOutApi);
            builder.Register<IRecycleBinApi>(c => SoapManager.Instance.RecycleBinApi);
            builder.Register<ISearchApi>(c => SoapManager.Instance.SearchApi);
            builder.Register<IOperationsApi>(c => SoapManager.Instance.OperationsApi);
            builder.Register<ISharedPathApi>(c => SoapManager.Instance.SharedPathApi);

            // No lifetime is given, so every resolve, including each constructor that takes one of
            // these handlers, gets a fresh instance.
            builder.RegisterType<ShareSoapHandler>();
            builder.RegisterType<SharedPathApiHandler>();
            builder.RegisterType<StorageSoapHandler>();
            builder.RegisterType<UpdatesSoapHandler>();
            builder.RegisterType<FavoritesApiHandler>();
            builder.RegisterType<HistoryApiHandler>();
            builder.RegisterType<MonitorApiHandler>();
            builder.RegisterType<CheckedOutApiHandler>();
            builder.RegisterType<RecycleBinApiHandler>();
            builder.RegisterType<SearchApiHandler>();
            builder.RegisterType<OperationsApiHandler>();
            
            builder.RegisterType<ApiDrivesProvider>()
                .SingleInstance();
        }
    }
}
