using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Threading;
using Autofac;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Tasks;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.ViewModel.RecycleBin;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// Folders of the main window's tree opened as the window opens them (its NavigateToFolder,
    /// with the LoadContentHelper and the panels' states made from the container as MainWindowState
    /// makes them), and a preview asked for as the file list asks for it; against a SOAP answerer on
    /// this machine (007's ProgramHost signs in to it). As in BrowseTests, the window state is one
    /// whose constructor (which builds WPF parts Mono lacks) has not run, online as after sign-in.
    /// </summary>
    [Collection("Program")]
    public class QuickAccessAndPreviewTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;
        private readonly MainWindowState _window;

        public QuickAccessAndPreviewTests(ProgramHost host)
        {
            _host = host;
            host.SignIn(_server);
            BrowseTests.StartedApp();
            // As ExplorerModule registers what the window and the activity queue use beyond the
            // parts' modules.
            _scope = BrowseTests.LoadScope(host, builder =>
            {
                builder.RegisterType<FavouritesUCState>();
                builder.RegisterType<CheckedOutFilesUCState>();
                builder.RegisterType<RecycleBinUCState>();
                builder.RegisterTypes(typeof(RemoveRecycleBinItemsCommand), typeof(RestoreRecycleBinItemsCommand), typeof(DownloadFilesCommand), typeof(PreviewStorageFileTask), typeof(RestoreRecycleBinItemsTask));
                builder.RegisterType<OpenedFilesHandler>().AsSelf().SingleInstance();
                builder.RegisterType<FileActivityHandler>().AsSelf().As<Sync.Interfaces.IFileActivityHandler>().SingleInstance();
                builder.RegisterType<PreviewHelper>().SingleInstance();
                builder.RegisterInstance(Dispatcher.CurrentDispatcher);
            });
            _window = BrowseTests.NavigableWindow(_scope);
            var parent = new TypedParameter(typeof(IMainWindowState), _window);
            _window.FavouritesState = _scope.Resolve<FavouritesUCState>(parent);
            _window.CheckedOutState = _scope.Resolve<CheckedOutFilesUCState>(parent);
            _window.RecycleBinState = _scope.Resolve<RecycleBinUCState>(parent);
        }

        public void Dispose()
        {
            _scope.Dispose();
            _server.Dispose();
        }

        /// <summary>
        /// A folder of the tree's Quick Access root, as MainWindowState makes it.
        /// </summary>
        private static FolderItem QuickAccessFolder(string title, FolderItemType type) =>
            new FolderItem(title) { FolderType = type, Parent = new RootItem("Quick Access", RootItemType.QuickAccess) };

        [Fact]
        public async Task The_favourites_folder_lists_the_servers_favourites()
        {
            _server.On("share.asmx", "GetFavoritesAll", Ok("GetFavoritesAll", "<Items>" +
                "<FavoriteItem><FavoriteId>3</FavoriteId><Name>plan.docx</Name><URL>https://files.example/docs/plan.docx</URL></FavoriteItem>" +
                "<FavoriteItem><FavoriteId>4</FavoriteId><Name>Reports</Name><URL>https://files.example/docs/Reports</URL><IsFolder>true</IsFolder></FavoriteItem>" +
                "</Items>"));

            await BrowseTests.Open(_window, QuickAccessFolder("Favourites", FolderItemType.Favourites));

            Assert.True(_window.IsFavouritesMode);
            var favourites = _window.FavouritesState.FavouritesFilesLV;
            Assert.Equal(new[] { "plan.docx", "Reports" }, favourites.Select(f => f.Title).ToArray());
            Assert.Equal(new[] { 3, 4 }, favourites.Select(f => f.FavoriteId).ToArray());
            Assert.True(favourites[1].IsFolder);
        }

        [Fact]
        public async Task The_checked_out_folder_lists_the_servers_checked_out_files()
        {
            _server.On("share.asmx", "GetCheckedOutFiles", Ok("GetCheckedOutFiles", "<Result>" +
                "<CheckedOutUserFileInfo><Name>budget.xlsx</Name><Url>https://files.example/docs/budget.xlsx</Url><Size>20</Size></CheckedOutUserFileInfo>" +
                "</Result>"));

            await BrowseTests.Open(_window, QuickAccessFolder("Checked out", FolderItemType.CheckedOut));

            Assert.True(_window.IsCheckedOutMode);
            var file = Assert.Single(_window.CheckedOutState.CheckedOutFilesLV);
            Assert.Equal("budget.xlsx", file.Title);
            Assert.Equal("https://files.example/docs/budget.xlsx", file.StorageItem.FileUrl);
        }

        [Fact]
        public async Task A_drive_with_a_recycle_bin_offers_it_and_the_bin_lists_the_deleted_files()
        {
            _server.On("storage.asmx", "GetFiles", Ok("GetFiles", "<Result>" +
                "<ESFileInfo><fileUrl>https://files.example/docs/Old</fileUrl><fileName>Old</fileName><isDirectory>true</isDirectory></ESFileInfo>" +
                "</Result>"));
            _server.On("storage.asmx", "GetRecycleBinItems", Ok("GetRecycleBinItems", "<Result>" +
                "<RBFileInfo><fileUrl>https://files.example/docs/draft.docx</fileUrl><fileName>draft.docx</fileName><fileSize>5</fileSize></RBFileInfo>" +
                "</Result>"));
            var drive = ProgramHost.Drive();
            drive.IsRecycleBinSupported = true;
            var root = new RootItem(drive);
            var withoutBin = new RootItem(ProgramHost.Drive());

            await BrowseTests.Open(_window, withoutBin);
            Assert.Equal(new[] { "Old" }, withoutBin.Folders.Select(f => f.Title).ToArray());
            await BrowseTests.Open(_window, root);
            var bin = Assert.IsType<RecycleBinRootItem>(root.Folders[0]);
            Assert.Equal(new[] { "Old" }, root.Folders.Skip(1).Select(f => f.Title).ToArray());
            Assert.DoesNotContain(_window.FilesList, f => f is RecycleBinRootItem);

            await BrowseTests.Open(_window, bin);

            Assert.True(_window.IsRecycleBinMode);
            Assert.Equal(new[] { "draft.docx" }, _window.RecycleBinState.RbFiles.Select(f => f.Title).ToArray());
        }

        [Fact]
        public async Task A_file_restored_from_the_recycle_bin_is_restored_on_the_server_and_its_job_completes()
        {
            _server.On("storage.asmx", "GetFiles", Ok("GetFiles", "<Result></Result>"));
            _server.On("storage.asmx", "GetRecycleBinItems", Ok("GetRecycleBinItems", "<Result>" +
                "<RBFileInfo><fileUrl>https://files.example/docs/draft.docx</fileUrl><fileName>draft.docx</fileName><fileSize>5</fileSize></RBFileInfo>" +
                "</Result>"));
            _server.On("storage.asmx", "RestoreRecycleBinItems", Ok("RestoreRecycleBinItems", "<Result>true</Result>"));
            var drive = ProgramHost.Drive();
            drive.IsRecycleBinSupported = true;
            var root = new RootItem(drive);
            await BrowseTests.Open(_window, root);
            await BrowseTests.Open(_window, root.Folders[0]);
            var draft = _window.RecycleBinState.RbFiles.Single();
            var queue = _scope.Resolve<FileActivityHandler>();
            // What the bin's Restore (RestoreRecycleBinItemsCommand, whose idle wait Mono's
            // WindowsBase lacks) queues for the selected file.
            draft.GetStorageItemPath(out _, out string storageName);
            var item = new RestoreRecycleBinItemsFileActivityItem { RecycleBinItems = new[] { draft }, StorageName = storageName, Action = FileActivityAction.Custom };

            // The task the activity queue starts for it.
            var task = (FileActivityTask)typeof(FileActivityHandler).GetMethod("GetTaskForItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(queue, new object[] { item });
            task.ProcessMain();

            Assert.True(FileActivityStatus.Completed == item.Status, item.ErrorMessage);
            Assert.Equal(new[] { draft.FileUrl }, item.SuccessItems);
            Assert.Contains("https://files.example/docs/draft.docx", _server.Requests.Single(r => r.Action == "RestoreRecycleBinItems").Text);
        }

        [Fact]
        public void A_preview_is_queued_as_a_preview_and_its_task_downloads_the_view()
        {
            var content = Encoding.UTF8.GetBytes("<html>report</html>");
            _server.OnPage("DownloadStorageFile.ashx", LocalServer.Content(content));
            var file = ProgramHost.File("report.docx", content.Length);
            // As MainWindowState makes its PreviewStorageFileCommand, which the file list's
            // Preview and a double-click on a view-only file execute with the selected files.
            var preview = _scope.Resolve<DownloadFilesCommand>(new TypedParameter(typeof(IWaitableViewModel), null), new TypedParameter(typeof(FileActivityAction), FileActivityAction.Preview));
            var queue = _scope.Resolve<FileActivityHandler>();

            preview.ExecuteAsync(new List<object> { file }).Wait();

            var item = Assert.Single(queue.QueueItems);
            Assert.Equal(FileActivityAction.Preview, item.Action);
            // The task the activity queue starts for it.
            var task = (FileActivityTask)typeof(FileActivityHandler).GetMethod("GetTaskForItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(queue, new object[] { item });
            Assert.IsType<PreviewStorageFileTask>(task);
            // Its last step hands the view to the preview window on the app's dispatcher
            // (PreviewHelper.RunPreview); Mono's WindowsBase has no Dispatcher.InvokeAsync, so here
            // that step ends in NotImplementedException instead of queueing the window.
            var windowStep = Record.Exception(() => task.ProcessMain());
            Assert.True(windowStep == null || windowStep is NotImplementedException && windowStep.StackTrace.Contains(nameof(PreviewHelper.RunPreview)), windowStep?.ToString());

            Assert.True(FileActivityStatus.Completed == item.Status, item.ErrorMessage);
            Assert.EndsWith("report.docx.html", item.LocalPath);
            Assert.Equal(content, File.ReadAllBytes(item.LocalPath));
            var request = _server.Requests.Single(r => r.Path.EndsWith("/DownloadStorageFile.ashx"));
            Assert.Contains("path=" + Uri.EscapeDataString("https://files.example/docs/report.docx"), request.Query);
            Assert.Contains("View=", request.Query, StringComparison.OrdinalIgnoreCase);
        }
    }
}
