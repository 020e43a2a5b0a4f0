using System.Windows;
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity;
using Xunit;

namespace DorviVio.Windows.Sync.Tests
{
    /// <summary>
    /// The program as ApplicationInitHandler (001) builds it around the sync engine: 007's program
    /// host (settings in a folder of this run, the local store, the SOAP handlers signed in to a
    /// service on this machine with the drive "Docs") with 006's SyncModule among the modules.
    /// 001's activity queue is stood in for: its AddToQueue here only records the items, so that
    /// the sync rules can be read off what a task queues.
    /// </summary>
    public sealed class SyncHost : ProgramHost
    {
        public const string DriveUrl = "https://files.example/docs/";

        public SyncQueue Queue { get; } = new SyncQueue();

        protected override void Register(ContainerBuilder builder)
        {
            // The table of the app's Generic.xaml that sync items look their description up in
            // (here without entries).
            Application.Current.Resources["FileActivitySyncActionDescriptions"] = new FileActivityTimerActionDescription[0];
            builder.RegisterInstance(Queue).As<IFileActivityHandler>();
            builder.RegisterModule<SyncModule>();
        }

        /// <summary>
        /// Signs in as the program host does; a new service for each test, so that no test is
        /// answered what another queued. The activity queue starts empty.
        /// </summary>
        public override void SignIn(LocalServer server)
        {
            Queue.Clear();
            base.SignIn(server);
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
        public string LocalPath(string relativeName) => System.IO.Path.Combine(Root, relativeName);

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
