using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// Opening a folder: the main window's LoadContentHelper, made as MainWindowState makes it (from
    /// the container, with the window state), loads the folder from a SOAP answerer on this machine
    /// (007's ProgramHost signs in to it). The window state's constructor builds WPF parts Mono
    /// lacks, so the state here is one whose constructor has not run, online as after sign-in; the
    /// app counts as started, as it is once ApplicationInitHandler has run.
    /// </summary>
    [Collection("Program")]
    public class BrowseTests : IDisposable
    {
        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;
        private readonly MainWindowState _window;

        public BrowseTests(ProgramHost host)
        {
            host.SignIn(_server);
            StartedApp();
            _scope = LoadScope(host);
            _window = OnlineWindow();
        }

        public void Dispose()
        {
            _scope.Dispose();
            _server.Dispose();
        }

        // The app as the start container's tests make it, with a start handler that has finished
        // (IsInitialized).
        internal static void StartedApp()
        {
            var app = StartContainerTests.NewApp();
            var start = (ApplicationInitHandler)FormatterServices.GetUninitializedObject(typeof(ApplicationInitHandler));
            typeof(ApplicationInitHandler).GetProperty(nameof(ApplicationInitHandler.IsInitialized)).SetValue(start, true);
            typeof(App).GetField("initHandler", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(app, start);
        }

        // As ExplorerModule registers the helper and what it needs beyond the parts' modules, with
        // what a test adds.
        internal static ILifetimeScope LoadScope(ProgramHost host, Action<ContainerBuilder> register = null) =>
            host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterType<LoadContentHelper>();
                builder.RegisterType<FilesCacheService>().SingleInstance();
                builder.RegisterType<SharedFilesLoaderFactory>().SingleInstance();
                register?.Invoke(builder);
            });

        // A window state whose constructor has not run, online as after sign-in.
        internal static MainWindowState OnlineWindow()
        {
            var window = (MainWindowState)FormatterServices.GetUninitializedObject(typeof(MainWindowState));
            typeof(MainWindowState).GetProperty(nameof(MainWindowState.IsOnline)).SetValue(window, true);
            return window;
        }

        // That window state with what its folder opening (NavigateToFolder) reads: its cancel
        // sources, its LoadContentHelper made from the scope as MainWindowState makes it, its history.
        internal static MainWindowState NavigableWindow(ILifetimeScope scope)
        {
            var window = OnlineWindow();
            SetField(window, "cancelTokenSources", new List<CancellationTokenSource>());
            SetField(window, "_loadContentHelper", scope.Resolve<LoadContentHelper>(new TypedParameter(typeof(MainWindowState), window)));
            window.HistoryItems = new ObservableCollection<HistoryItem>();
            return window;
        }

        internal static void SetField(MainWindowState window, string name, object value) =>
            typeof(MainWindowState).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, value);

        // The folder opened as a click in the tree opens it (SelectedFolderChangedExecute).
        internal static Task<FolderItem> Open(MainWindowState window, StorageItem folder) =>
            (Task<FolderItem>)typeof(MainWindowState).GetMethod("NavigateToFolder", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(window, new object[] { folder, false, false, false, null });

        [Fact]
        public async Task An_opened_folders_content_goes_to_the_folder_and_to_the_windows_file_list()
        {
            _server.On("storage.asmx", "GetFiles", Ok("GetFiles", "<Result>" +
                "<ESFileInfo><fileUrl>https://files.example/docs/plan.docx</fileUrl><fileName>plan.docx</fileName><fileSize>10</fileSize></ESFileInfo>" +
                "<ESFileInfo><fileUrl>https://files.example/docs/Old</fileUrl><fileName>Old</fileName><isDirectory>true</isDirectory></ESFileInfo>" +
                "<ESFileInfo><fileUrl>https://files.example/docs/budget.xlsx</fileUrl><fileName>budget.xlsx</fileName><fileSize>20</fileSize></ESFileInfo>" +
                "</Result>"));
            var drive = new RootItem(ProgramHost.Drive());
            var helper = _scope.Resolve<LoadContentHelper>(new TypedParameter(typeof(MainWindowState), _window));

            // As NavigateToFolder opens a drive folder.
            await helper.LoadFolderContent(drive, null, CancellationToken.None, true);

            Assert.Equal(new[] { "Old" }, drive.Folders.Select(f => f.Title).ToArray());
            Assert.True(drive.Folders[0].IsFolder);
            Assert.Equal(new[] { "budget.xlsx", "plan.docx" }, drive.Files.Select(f => f.Title).ToArray());
            Assert.Equal(new[] { "Old", "budget.xlsx", "plan.docx" }, _window.FilesList.Select(f => f.Title).ToArray());
            Assert.Same(drive, _window.FilesList[0].Parent);
        }

        [Fact]
        public void A_search_of_all_drives_shows_a_hit_of_a_shared_drive_under_it_and_leaves_out_a_hit_of_no_listed_drive()
        {
            _server.On("Search.asmx", "Search", Ok("Search", "<Result>" +
                "<SearchFileInfo><fileUrl>https://files.example/docs/plan.docx</fileUrl><fileName>plan.docx</fileName></SearchFileInfo>" +
                "<SearchFileInfo><fileUrl>https://files.example/other/plan.txt</fileUrl><fileName>plan.txt</fileName></SearchFileInfo>" +
                "</Result>"));
            // The tree as the window lists it: the Shared root first, then a drive shared with the user.
            var info = ProgramHost.Drive();
            info.IsShared = true;
            var drive = new RootItem(info);
            _window.FoldersTree = new ObservableCollection<RootItem> { new SharedRootItem("Shared"), drive };
            _window.SearchModes = new List<SearchModeItem> { new SearchModeItem { Id = SearchMode.SearchAllDrives } };
            _window.SearchText = "plan";
            var helper = _scope.Resolve<LoadContentHelper>(new TypedParameter(typeof(MainWindowState), _window));

            // As the search box starts a search of all drives.
            helper.LoadSearchContent(null, "plan");

            Assert.True(SpinWait.SpinUntil(() => _window.FilesList != null, 10000));
            Assert.Equal(new[] { "plan.docx" }, _window.FilesList.Select(f => f.Title).ToArray());
            Assert.Same(drive, _window.FilesList[0].Parent);
        }

        [Fact]
        public async Task Opening_the_Shared_root_shows_its_sections_files_in_the_shared_panel()
        {
            // The server's shared-out list: one file shared with a user.
            _server.On("share.asmx", "GetSharedList", Ok("GetSharedList", "<Result>" +
                "<FileProperty><share_id>7</share_id><file_name>plan.docx</file_name><link>https://files.example/docs/plan.docx</link><isFolder>false</isFolder><isExternal>false</isExternal>" +
                "<owner>jroe</owner><recipientId>12</recipientId></FileProperty>" +
                "</Result>"));
            // The window's shared root with its shared-out section (as MainWindowState makes them),
            // and the shared panel still showing the previous view.
            var root = new SharedRootItem("Shared") { ShowSharedOut = true };
            var sharedOut = new SharedFolderItem("Shared out", SharedFolderItemType.SharedOut) { Parent = root };
            _window.sSharedRoot = new Lazy<SharedRootItem>(() => root);
            _window.sSharedOutFolderItem = new Lazy<SharedFolderItem>(() => sharedOut);
            var panel = (SharedFilesUCState)FormatterServices.GetUninitializedObject(typeof(SharedFilesUCState));
            typeof(SharedFilesUCState).GetField("FileItems", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, new ObservableCollection<SharedFileItem> { new SharedFileItem("old.txt", SharedFilesMode.SharedIn) });
            typeof(SharedFilesUCState).GetField("_sharedFilesLoaderFactory", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, _scope.Resolve<SharedFilesLoaderFactory>());
            _window.SharedFilesState = panel;
            var helper = _scope.Resolve<LoadContentHelper>(new TypedParameter(typeof(MainWindowState), _window));

            // As NavigateToFolder opens the shared-out section, then the Shared root.
            await helper.LoadSharedContent(sharedOut);
            await helper.LoadSharedContent(root);

            // The root's sections, where RefreshSharedInOut looks for them.
            Assert.Equal(new[] { SharedFolderItemType.SharedOut, SharedFolderItemType.ManagedFolders }, root.Folders.Cast<SharedFolderItem>().Select(f => f.Type).ToArray());
            Assert.Same(sharedOut, root.Folders[0]);
            Assert.Equal(new[] { "jroe" }, sharedOut.Folders.Select(f => f.Title).ToArray());
            Assert.Same(sharedOut, sharedOut.Folders[0].Parent);
            Assert.True(panel.IsActive);
            Assert.Equal(new[] { "plan.docx" }, panel.SharedFiles.Select(f => f.FileTitle).ToArray());
        }

        [Fact]
        public void A_file_request_made_while_no_folder_is_open_adds_its_folder_to_the_tree()
        {
            // The tree lists the drive; no folder is open (as after the shared root was removed).
            var drive = new RootItem(ProgramHost.Drive());
            _window.FoldersTree = new ObservableCollection<RootItem> { drive };

            // What the window's dispatcher runs for the FileRequestCreatedMessage that
            // CreateFileRequestCommand sends.
            typeof(MainWindowState).GetMethod("FileRequestCreatedMessageHandlerDelegate", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(_window, new object[] { new Messages.FileRequestCreatedMessage { FolderUrl = "https://files.example/docs/Invoices" } });

            Assert.Equal("https://files.example/docs/Invoices", drive.Folders.Single(f => f.Title == "Invoices").FileUrl);
        }
    }
}
