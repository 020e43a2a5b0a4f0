using System;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Explorer.Commands.App;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Messages.App;
using DorviVio.Windows.Explorer.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tasks;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.ViewModel.FileActivity;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Messages;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The program's activity queue as ExplorerModule registers it (one FileActivityHandler and one
    /// OpenedFilesHandler, 001's tasks by their namespace), with 006's SyncModule, on the program
    /// host's container; its own messenger, so that only this queue hears the start.
    /// </summary>
    internal static class ActivityQueue
    {
        public static ILifetimeScope Begin(ProgramHost host, Action<ContainerBuilder> register = null)
        {
            var explorer = typeof(ExplorerModule).Assembly;
            // The table of the app's Generic.xaml that sync items look their description up in
            // (here without entries).
            System.Windows.Application.Current.Resources["FileActivitySyncActionDescriptions"] = new FileActivityTimerActionDescription[0];
            return host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterInstance(new Messenger()).As<IMessenger>();
                builder.RegisterModule<SyncModule>();
                builder.RegisterType<FileActivityHandler>().AsSelf().As<IFileActivityHandler>().SingleInstance();
                builder.RegisterType<OpenedFilesHandler>().AsSelf().As<IOpenedFilesHandler>().SingleInstance();
                builder.RegisterTypes(explorer.GetTypes().Where(t => t.Namespace?.StartsWith(typeof(AddToSyncTask).Namespace) ?? false).ToArray());
                register?.Invoke(builder);
            });
        }

        /// <summary>
        /// Starts the queue's thread as the end of the start (AppInitializingStateChanged) does,
        /// online as the network status reports it.
        /// </summary>
        public static FileActivityHandler Run(ILifetimeScope scope)
        {
            var handler = scope.Resolve<FileActivityHandler>();
            Messenger.Default.Send(new NetworkStatusChangedMessage { IsAvailable = true });
            scope.Resolve<IMessenger>().Send(new AppInitializingStateChanged(true));
            return handler;
        }

        /// <summary>
        /// Holds the queue (as a power event does) before its scope goes, so that its thread takes
        /// nothing more.
        /// </summary>
        public static void End(ILifetimeScope scope)
        {
            scope.Resolve<FileActivityHandler>().Pause();
            scope.Dispose();
        }
    }

    /// <summary>
    /// The tray's sync items: Stop sync (PauseSyncCommand) and Resume (ResumeSyncCommand) on the
    /// activity queue, and Start sync (SyncNowCommand with no items), against a SOAP answerer on
    /// this machine.
    /// </summary>
    [Collection("Program")]
    public class PauseResumeStartSyncTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;

        public PauseResumeStartSyncTests(ProgramHost host)
        {
            _host = host;
            _host.SignIn(_server);
            _scope = ActivityQueue.Begin(_host, builder => builder.RegisterTypes(typeof(PauseSyncCommand), typeof(ResumeSyncCommand), typeof(SyncNowCommand)));
        }

        public void Dispose()
        {
            ActivityQueue.End(_scope);
            _server.Dispose();
        }

        /// <summary>
        /// A synced folder at the top of the drive, as the explorer lists it.
        /// </summary>
        private FolderItem SyncedFolder(string name)
        {
            var root = new RootItem(Configuration.Instance.Storages[0].ToStorageInfo());
            var folder = new FolderItem(name) { FileUrl = root.StorageInfo.Url + name, Parent = root, IsFolder = true };
            root.Folders.Add(folder);
            _host.Db.AddSyncOptions(new SyncOptions { FileUrl = folder.FileUrl, IsFolder = true, IsSynced = true });
            return folder;
        }

        [Fact]
        public void A_paused_sync_holds_a_queued_sync_item_back_and_resume_lets_it_run()
        {
            _server.On("storage.asmx", "GetFiles", Ok("GetFiles", "<Result></Result>"));
            var handler = ActivityQueue.Run(_scope);

            _scope.Resolve<PauseSyncCommand>().Execute(null);
            _scope.Resolve<SyncNowCommand>().Execute(SyncedFolder("Minutes"));

            var item = handler.QueueItems.OfType<FileActivitySyncItem>().Single();
            Assert.Equal(typeof(FolderSyncTask), item.TaskType);
            Thread.Sleep(TimeSpan.FromSeconds(3));
            Assert.Equal(FileActivityStatus.InQueue, item.Status);
            // Only the folder's own listing counts: an earlier test's window may still list the drive.
            Assert.DoesNotContain(_server.Requests, r => r.Action == "GetFiles" && r.Text.Contains("Minutes"));

            _scope.Resolve<ResumeSyncCommand>().Execute(null);

            Assert.True(SpinWait.SpinUntil(() => item.IsFinished, TimeSpan.FromSeconds(20)), item.Status.ToString());
            Assert.True(FileActivityStatus.Completed == item.Status, item.ErrorMessage);
            Assert.Contains(_server.Requests, r => r.Action == "GetFiles" && r.Text.Contains("Minutes"));
        }

        [Fact]
        public void Start_sync_with_no_items_starts_the_main_sync_at_once()
        {
            var handler = _scope.Resolve<FileActivityHandler>();
            // The start (ApplicationInitHandler) starts the main sync timer: its first run is 50
            // seconds away.
            var timer = _scope.ResolveNamed<ITimer>("MainSyncTimer");
            timer.Interval = TimeSpan.FromMinutes(CommonSettings.Instance.SyncInterval);
            timer.Start();
            try
            {
                _scope.Resolve<SyncNowCommand>().Execute(null);

                Assert.True(SpinWait.SpinUntil(() => handler.QueueItems.OfType<FileActivitySyncItem>().Any(i => i.TaskType == typeof(MainSyncTask)), TimeSpan.FromSeconds(10)));
            }
            finally
            {
                timer.Stop();
            }
        }
    }
}
