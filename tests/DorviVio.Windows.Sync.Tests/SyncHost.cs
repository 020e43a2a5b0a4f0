using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using Autofac.Core;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.OpenApi;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Model;
using DorviVio.Desktop.Services;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using IApplication = DorviVio.Windows.FileActivity.Interfaces.IApplication;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.ActiveDirectory;
using GalsaRio.Common.Helpers.DeviceId;
using GalsaRio.Common.Services;
using Xunit;
using LocalStoreHelper = DorviVio.Windows.LocalStore.Helpers.DbContextHelper;

namespace DorviVio.Windows.Sync.Tests
{
    /// <summary>
    /// The program as ApplicationInitHandler (001) builds it around the sync engine: settings in a
    /// folder of this run, the local store, the SOAP handlers signed in to a service on this
    /// machine with the drive "Docs", and the modules with 006's SyncModule among them. 001's own
    /// pieces are stood in for: its providers, and its activity queue, whose AddToQueue here only
    /// records the items, so that the sync rules can be read off what a task queues.
    /// </summary>
    public sealed class SyncHost : IDisposable
    {
        public const string DriveUrl = "https://files.example/docs/";
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";

        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "dws-tests-" + Guid.NewGuid().ToString("N"));

        public IContainer Container { get; }
        public SyncQueue Queue { get; } = new SyncQueue();
        public DownloadsDbContext Db => LocalStoreHelper.Instance.DownloadsDb;
        public LocalServer Server { get; private set; }
        public string Root { get; }

        static SyncHost()
        {
            Directory.CreateDirectory(Dir);
            GalsaRio.Common.Constants.ConfigPath = Dir + Path.DirectorySeparatorChar;
            new DeviceIdHelper();
        }

        public SyncHost()
        {
            CommonSettings.Reload();
            SyncStateSettings.Reload();
            Configuration.Reload();

            // The tables of the app's Generic.xaml that activity and sync items look their icon
            // and description up in (here without entries).
            new Application();
            Application.Current.Resources["FileActivityActionIcons"] = new FileActivityActionIconInfo[0];
            Application.Current.Resources["FileAcitivityActions"] = new FileActivityActionDecription[0];
            Application.Current.Resources["FileActivitySyncActionDescriptions"] = new FileActivityTimerActionDescription[0];

            var store = new LocalStoreHelper(Path.Combine(Dir, "Explorer.exe"), Messenger.Default);
            Assert.True(store.DoInitializeDb());

            var builder = new ContainerBuilder();
            builder.Register(c => CommonSettings.Instance);
            builder.Register(c => SyncStateSettings.Instance);
            builder.Register(c => Configuration.Instance);
            builder.Register(c => Messenger.Default).As<IMessenger>();
            builder.RegisterInstance(store);

            // ExplorerModule (001)
            builder.RegisterType<ADConnectionValidator>().SingleInstance();
            builder.RegisterType<NetworkStatusService>().SingleInstance();
            builder.RegisterType<UpdatesSoapHandler>().SingleInstance();
            builder.RegisterType<AdSoapHandler>().SingleInstance();
            builder.RegisterType<StorageSoapHandler>().SingleInstance();
            builder.RegisterType<ShareSoapHandler>().SingleInstance();
            builder.RegisterType<SearchSoapHandler>().SingleInstance();
            builder.RegisterType<HistorySoapHandler>().SingleInstance();
            builder.RegisterType<TrackChangesSoapHandler>().SingleInstance();
            builder.RegisterType<WorkflowsSoapHandler>().SingleInstance();
            builder.RegisterType<BackupsSoapHandler>().SingleInstance();
            builder.RegisterType<SoapManager>().AsSelf().As<IApiVersionProvider>().SingleInstance()
                .FindConstructorsWith(type => type.GetConstructors().Where(c => c.GetParameters().All(p => !p.ParameterType.Equals(typeof(ShareSoapHandler)))).ToArray());
            builder.RegisterType<LoginStatusProvider>().As<ILoginStatusProvider>().SingleInstance();
            builder.RegisterInstance(new ProgramProviders()).As<ICredentialsStore>().As<IApplicationInfoProvider>().As<IApplicationSettings>().As<IApplication>().As<IDbContextHelper>();
            builder.RegisterInstance(Queue).As<IFileActivityHandler>();

            // Modules loaded by configuration, then the parts' modules
            builder.RegisterModule<CommonModule>();
            builder.RegisterModule<OpenApiModule>();
            builder.RegisterModule<ServicesModule>();
            builder.RegisterModule((IModule)Activator.CreateInstance(Type.GetType("GalsaRio.Log.LoggerModule, GalsaRio.Log", true)));
            builder.RegisterModule<FileActivityModule>();
            builder.RegisterModule<SyncModule>();

            Container = builder.Build();

            // The handlers first, as InitSoapIocServices does, then the manager.
            Container.Resolve<NetworkStatusService>();
            Container.Resolve<UpdatesSoapHandler>();
            Container.Resolve<AdSoapHandler>();
            Container.Resolve<ShareSoapHandler>();
            Container.Resolve<StorageSoapHandler>();
            Container.Resolve<SearchSoapHandler>();
            Container.Resolve<HistorySoapHandler>();
            Container.Resolve<TrackChangesSoapHandler>();
            Container.Resolve<WorkflowsSoapHandler>();
            Container.Resolve<BackupsSoapHandler>();
            Container.Resolve<SoapManager>();

            // At start the program makes the sync root through the Windows shell
            // (CommonService.Process); here the root is a folder of this run.
            Root = Path.Combine(Dir, "root") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Root);
            typeof(CommonService).GetProperty(nameof(CommonService.RootPath)).SetValue(Container.Resolve<CommonService>(), Root);
        }

        /// <summary>
        /// Points the settings at the service and signs in to it (v12) with the drive "Docs"; a
        /// new service for each test, so that no test is answered what another queued. The
        /// activity queue starts empty.
        /// </summary>
        public void SignIn(LocalServer server)
        {
            Server = server;
            Queue.Clear();
            CommonSettings.Instance.Url = Server.BaseUrl;
            CommonSettings.Save();
            CommonSettings.Reload();
            Configuration.Instance.UserSettings.Url = Server.BaseUrl;

            Server.On("dorviviows.asmx", "GetVersion", $"<GetVersionResponse{Tempuri}><GetVersionResult>7.2.0.0</GetVersionResult></GetVersionResponse>")
                  .On("dorviviows.asmx", "GetDeviceStatus", $"<GetDeviceStatusResponse{Tempuri}><GetDeviceStatusResult>1;A</GetDeviceStatusResult></GetDeviceStatusResponse>")
                  .On("share.asmx", "Login", $"<LoginResponse{Tempuri}><LoginResult><ResultCode>0</ResultCode><Result>6f9619ff-8b86-d011-b42d-00cf4fc964ff</Result></LoginResult></LoginResponse>")
                  .On("storage.asmx", "Login", $"<LoginResponse{Tempuri}><LoginResult><ResultCode>0</ResultCode><Result>0f8fad5b-d9cb-469f-a165-70867728950e</Result></LoginResult></LoginResponse>");

            var config = Configuration.Instance;
            config.Storages.Clear();
            config.Storages.Add(new StorageSettings { Name = "Docs", Url = DriveUrl, StorageType = StorageType.SP, PolicySettings = new DrivePolicySettings { OTPFormats = new List<OtpFormat>() } });

            var manager = Container.Resolve<SoapManager>();
            manager.ReInit(Server.BaseUrl, "jroe", "secret", false, false, new List<StorageInfo> { config.Storages[0].ToStorageInfo() }, "7.2");
            Assert.True(manager.Login());
        }

        /// <summary>
        /// A folder at the top of the drive "Docs", synced (its sync option set), as DriveSyncTask
        /// hands it to a FolderSyncTask.
        /// </summary>
        public FolderItem SyncedFolder(string name)
        {
            var root = new RootItem(Configuration.Instance.Storages[0].ToStorageInfo());
            var folder = new FolderItem(name) { FileUrl = DriveUrl + name, Parent = root };
            root.Folders.Add(folder);
            if (Db.FindOneSyncOptionsByUrl(folder.FileUrl) == null)
                Db.AddSyncOptions(new SyncOptions { FileUrl = folder.FileUrl, IsFolder = true, IsSynced = true });
            return folder;
        }

        /// <summary>
        /// The local path of an item of the drive, as the sync tasks build it from the root and the
        /// item's relative name.
        /// </summary>
        public string LocalPath(string relativeName) => Path.Combine(Root, relativeName);

        /// <summary>
        /// Runs the item's task as 001's FileActivityHandler does: resolved by the item's TaskType
        /// with the item as its parameter, then ProcessMain.
        /// </summary>
        public FileActivityTask Run(FileActivitySyncItem item)
        {
            var task = (FileActivityTask)Container.Resolve(item.TaskType, new TypedParameter(typeof(FileActivitySyncItem), item));
            task.ProcessMain();
            return task;
        }

        public void Dispose()
        {
            Container.Dispose();
            Db.Dispose();
            Directory.Delete(Dir, true);
        }

        /// <summary>
        /// Stands in for 001's CredentialsProvider, ApplicationInfoProvider, the application
        /// (IApplication: no view is shown in these runs) and Handlers.DbContextHelper.
        /// </summary>
        private class ProgramProviders : ICredentialsStore, IApplicationInfoProvider, IApplicationSettings, IApplication, IDbContextHelper
        {
            public string Url => "http://127.0.0.1:9/esws/";
            public NetworkCredential Credentials => new NetworkCredential("jroe", "secret");
            public bool IsSso => false;
            public TlsProtocolMode TlsProtocolMode => TlsProtocolMode.Auto;
            public string AppName => "Desktop";
            public string AppVersion => "1.0";
            public string ConfigPath => Dir;
            public string LogPath => null;
            public string ProfilePath => null;
            public bool IsHide => false;
            public string InstanceName => null;
            public string UrlToOpen => null;
            public int FilesCountLimit => 20000;
            public ulong MinFreeSpace => 1073741824;
            public int LastXSecondsDeviation => 0;
            public string ExecutableFullPath => Path.Combine(Dir, "Explorer.exe");
            public string InstanceTitle => "Desktop";

            public object FindResource(object resourceKey) => Application.Current.Resources[resourceKey];
            public void DispatchToView(Action<IView> action) => throw new InvalidOperationException("No view in this run.");
            public void DispatchToView(bool isCreateWindow, Action<IView> action) => throw new InvalidOperationException("No view in this run.");
            public void DispatchToView(bool isCreateWindow, StorageItem storageItem, Action<IView> action) => throw new InvalidOperationException("No view in this run.");

            public T GetDbContext<T>(int threadId) where T : FileCacheDbContext => LocalStoreHelper.Instance.DownloadsDb as T;
        }
    }

    /// <summary>
    /// Stands in for 001's activity queue: AddToQueue records the items (nothing runs them), and
    /// the watcher's items are those of FileActivityFSWSyncItem still queued.
    /// </summary>
    public class SyncQueue : IFileActivityHandler
    {
        private readonly List<FileActivityItem> _items = new List<FileActivityItem>();

        public IReadOnlyCollection<FileActivityItem> QueueItems => _items.ToList();
        public IReadOnlyCollection<FileActivitySyncItem> FSWQueueItems => _items.OfType<FileActivityFSWSyncItem>().ToList();

        /// <summary>
        /// The sync items queued and not cancelled.
        /// </summary>
        public List<FileActivitySyncItem> Queued => _items.OfType<FileActivitySyncItem>().Where(i => !i.IsCancelled).ToList();

        public void Clear() => _items.Clear();

        public event Action<IEnumerable<FileActivityItem>> TaskAdded;
        public event Action<IEnumerable<FileActivityItem>> TaskRemoved;
        public event Action<FileActivityItem> TaskStatusChanged;
        public event Action<FileActivityTask> TaskStarted;
        public event Action<FileActivityTask> TaskFinished;

        public bool IsAnyTaskRunning => false;
        public bool IsAnySyncTaskRunning => false;
        public bool IsFolderSyncTaskRunning(string path) => false;
        public void Pause() { }
        public void Resume() { }
        public void PauseSync(bool isCancelRunningTasks = false) { }
        public void ResumeSync() { }
        public void AddToQueue(FileActivityItem item) => _items.Add(item);
        public void AddToQueue(IEnumerable<FileActivityItem> items) => _items.AddRange(items);
        public bool RemoveFromQueue(FileActivityItem item, bool cancelTask = true) => _items.Remove(item);
        public Task<bool> CancelAllTaskAndWait(bool isShowProgress, string path = null) => Task.FromResult(true);
    }

    /// <summary>
    /// The settings, the SOAP handlers and the local store are process-wide, so the tests that use
    /// them run one after another around one host.
    /// </summary>
    [CollectionDefinition("Sync")]
    public class SyncCollection : ICollectionFixture<SyncHost>
    {
    }
}
