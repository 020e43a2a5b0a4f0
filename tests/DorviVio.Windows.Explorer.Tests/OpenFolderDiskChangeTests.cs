using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using Autofac;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Helpers;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// A synced drive opened in the main window (its NavigateToFolder, with the LoadContentHelper
    /// made from the container as MainWindowState makes it, against the SOAP answerer on this
    /// machine), and one of its files then changed on disk. As in BrowseTests, the window state is one
    /// whose constructor has not run; its folder monitor is made and followed as its Loaded does.
    /// </summary>
    [Collection("Program")]
    public class OpenFolderDiskChangeTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;
        private readonly MainWindowState _window;

        public OpenFolderDiskChangeTests(ProgramHost host)
        {
            _host = host;
            host.SignIn(_server);
            _scope = BrowseTests.LoadScope(host);
            _window = BrowseTests.NavigableWindow(_scope);
            BrowseTests.SetField(_window, "_commonService", host.Container.Resolve<CommonService>());
            _window.fileSystemMonitor = new FileSystemMonitor();
            _window.fileSystemMonitor.FileChangesFiltered += (Action<List<RenamedEventArgs>>)typeof(MainWindowState)
                .GetMethod("FileSystemMonitor_FileChangesFiltered", BindingFlags.Instance | BindingFlags.NonPublic)
                .CreateDelegate(typeof(Action<List<RenamedEventArgs>>), _window);
        }

        public void Dispose()
        {
            _window.fileSystemMonitor.RemoveWatcher();
            _scope.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void A_synced_file_changed_on_disk_shows_its_new_size_in_the_open_folder()
        {
            // The started app, on this thread: the window sets its rows on its dispatcher, run here.
            BrowseTests.StartedApp();
            _server.On("storage.asmx", "GetFiles", Ok("GetFiles", "<Result>" +
                "<ESFileInfo><fileUrl>https://files.example/docs/minutes.txt</fileUrl><fileName>minutes.txt</fileName><fileSize>5</fileSize></ESFileInfo>" +
                "</Result>"));
            // The drive, synced, as the tree holds it, with its file's sync record and local folder.
            var drive = new RootItem(ProgramHost.Drive()) { IsSynced = true };
            if (_host.Db.FindOneSyncOptionsByUrl("https://files.example/docs/minutes.txt") == null)
                _host.Db.AddSyncOptions(new SyncOptions { FileUrl = "https://files.example/docs/minutes.txt", IsSynced = true });
            var local = Path.Combine(_host.Root, drive.RelativePath);
            Directory.CreateDirectory(local);
            File.WriteAllText(Path.Combine(local, "minutes.txt"), "draft");

            // As a click in the tree opens it (SelectedFolderChangedExecute).
            BrowseTests.Open(_window, drive).GetAwaiter().GetResult();
            var row = Assert.Single(_window.FilesList);
            Assert.True(SpinWait.SpinUntil(() => row.IsSynced, TimeSpan.FromSeconds(10)));

            // The window sets the row's Modified, Created and Size; the grid's size column binds
            // HrSize, which is to be told of the change.
            var told = new ConcurrentQueue<string>();
            ((System.ComponentModel.INotifyPropertyChanged)row).PropertyChanged += (s, e) => told.Enqueue(e.PropertyName);
            File.WriteAllText(Path.Combine(local, "minutes.txt"), "final minutes");

            Assert.True(SpinWait.SpinUntil(() =>
            {
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                return row.Size == "final minutes".Length && told.SkipWhile(name => name != nameof(StorageItem.Modified)).Contains(nameof(StorageItem.HrSize));
            }, TimeSpan.FromSeconds(10)), $"size {row.Size}, told {string.Join(", ", told)}");
        }
    }
}
