using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Tests;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using GalaSoft.MvvmLight.Messaging;
using Xunit;
using LocalStoreHelper = DorviVio.Windows.LocalStore.Helpers.DbContextHelper;

namespace DorviVio.Windows.FileActivity.Tests
{
    /// <summary>
    /// What the program has in place when its activity queue runs a task: the settings files (in
    /// a folder of this run), the application's resources the activity items read, the local store
    /// opened beside the executable, the sync root, and the container as ApplicationInitHandler
    /// builds it, with 007's FileActivityModule among the modules. 001's own providers (IApplication,
    /// the IDbContextHelper wrapper, credentials) are stood in for.
    /// </summary>
    public class ProgramHost : IDisposable
    {
        public const string StorageToken = "0f8fad5b-d9cb-469f-a165-70867728950e";
        private const string Token = "6f9619ff-8b86-d011-b42d-00cf4fc964ff";
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";

        public static readonly string Dir = TestSettings.Dir;

        public IContainer Container { get; }
        public DownloadsDbContext Db => LocalStoreHelper.Instance.DownloadsDb;
        public string Downloads { get; } = Path.Combine(Dir, "downloads");
        public string Uploads { get; } = Path.Combine(Dir, "uploads");
        public string Root { get; } = Path.Combine(Dir, "root") + Path.DirectorySeparatorChar;

        public ProgramHost()
        {
            // Under Mono the SOAP clients read their settings through System.Web, whose first use
            // puts the web configuration system in place of the program's, and that one does not
            // read the program's config file (the start's autofac and modules sections): it is made
            // to do so here, once, and the program's put back.
            var configSystem = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            if (configSystem != null)
            {
                var own = configSystem.GetValue(null);
                Type.GetType("System.Web.Services.Configuration.WebServicesSection, System.Web.Services, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")?.GetProperty("Current")?.GetValue(null);
                configSystem.SetValue(null, own);
            }

            Directory.CreateDirectory(Downloads);
            Directory.CreateDirectory(Uploads);
            CommonSettings.Reload();
            SyncStateSettings.Reload();
            Configuration.Reload();

            // The tables of the app's Generic.xaml that an activity item looks its action's icon
            // and description up in (here without entries).
            new Application();
            Application.Current.Resources["FileActivityActionIcons"] = new FileActivityActionIconInfo[0];
            Application.Current.Resources["FileAcitivityActions"] = new FileActivityActionDecription[0];

            var store = new LocalStoreHelper(Path.Combine(Dir, "Explorer.exe"), Messenger.Default);
            Assert.True(store.DoInitializeDb());

            Container = ProgramContainer.Build(new ProgramProviders(), builder =>
            {
                builder.RegisterInstance(store);
                builder.RegisterModule<FileActivityModule>();
                Register(builder);
            });

            // At start the program makes the sync root through the Windows shell
            // (CommonService.Process); here the root is a folder of this run.
            Directory.CreateDirectory(Root);
            typeof(CommonService).GetProperty(nameof(CommonService.RootPath)).SetValue(Container.Resolve<CommonService>(), Root);
        }

        /// <summary>
        /// What a test project adds to the program's container (the parts' modules it tests).
        /// </summary>
        protected virtual void Register(ContainerBuilder builder)
        {
        }

        /// <summary>
        /// Points the settings at the server and signs in to it (v12) with the drive "Docs".
        /// </summary>
        public virtual void SignIn(LocalServer server)
        {
            server.On("share.asmx", "Login", $"<LoginResponse{Tempuri}><LoginResult><ResultCode>0</ResultCode><Result>{Token}</Result></LoginResult></LoginResponse>")
                  .On("storage.asmx", "Login", $"<LoginResponse{Tempuri}><LoginResult><ResultCode>0</ResultCode><Result>{StorageToken}</Result></LoginResult></LoginResponse>");
            var manager = PointAt(server);
            // Under Mono a new answerer's port at times refuses the first connections of a sign-in
            // (seen under load, with its listener up before and after); a second sign-in gets through.
            Assert.True(manager.Login() || manager.Login());
        }

        /// <summary>
        /// Points the settings at the server (which answers the service's version and the device's
        /// status) and hands the SoapManager its address, the user and the drive "Docs" (v12): all
        /// but the sign-in, whose answers the caller queues.
        /// </summary>
        public SoapManager PointAt(LocalServer server)
        {
            CommonSettings.Instance.Url = server.BaseUrl;
            CommonSettings.Save();
            CommonSettings.Reload();
            // The user settings read their URL from the CommonSettings they were loaded with.
            Configuration.Reload();
            Configuration.Instance.UserSettings.Url = server.BaseUrl;

            server.On("dorviviows.asmx", "GetVersion", $"<GetVersionResponse{Tempuri}><GetVersionResult>7.2.0.0</GetVersionResult></GetVersionResponse>")
                  .On("dorviviows.asmx", "GetDeviceStatus", $"<GetDeviceStatusResponse{Tempuri}><GetDeviceStatusResult>1;A</GetDeviceStatusResult></GetDeviceStatusResponse>");

            var manager = Container.Resolve<SoapManager>();
            manager.ReInit(server.BaseUrl, "jroe", "secret", false, false, new List<StorageInfo> { Drive() }, "7.2");
            return manager;
        }

        /// <summary>
        /// The drive "Docs" of the configuration.
        /// </summary>
        public static StorageInfo Drive()
        {
            var config = Configuration.Instance;
            config.Storages.Clear();
            config.Storages.Add(new StorageSettings { Name = "Docs", Url = "https://files.example/docs/", StorageType = StorageType.SP, PolicySettings = new DrivePolicySettings { OTPFormats = new List<OtpFormat>() } });
            return config.Storages[0].ToStorageInfo();
        }

        /// <summary>
        /// A file at the top of the drive "Docs", as the explorer lists it.
        /// </summary>
        public static FileItem File(string name, long serverSize = 0)
        {
            var root = new RootItem(Drive());
            var file = new FileItem(name) { Parent = root, FileUrl = "https://files.example/docs/" + name, ServerSize = serverSize };
            root.Files.Add(file);
            return file;
        }

        public void Dispose()
        {
            Container.Dispose();
            Db.Dispose();
            Directory.Delete(Dir, true);
        }

        /// <summary>
        /// Stands in for 001's CredentialsProvider and ApplicationInfoProvider (as 024's tests do),
        /// the application (IApplication: no view is shown in these runs) and Handlers.DbContextHelper.
        /// </summary>
        private class ProgramProviders : ProgramContainer.ProgramProviders, IApplication, IDbContextHelper
        {
            public object FindResource(object resourceKey) => Application.Current.Resources[resourceKey];
            public void DispatchToView(Action<IView> action) => throw new InvalidOperationException("No view in this run.");
            public void DispatchToView(bool isCreateWindow, Action<IView> action) => throw new InvalidOperationException("No view in this run.");
            public void DispatchToView(bool isCreateWindow, StorageItem storageItem, Action<IView> action) => throw new InvalidOperationException("No view in this run.");

            public T GetDbContext<T>(int threadId) where T : FileCacheDbContext => LocalStoreHelper.Instance.DownloadsDb as T;
        }
    }

    /// <summary>
    /// The settings, the SOAP handlers and the local store are process-wide, so the tests that use
    /// them run one after another around one program host.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramHost>
    {
    }
}
