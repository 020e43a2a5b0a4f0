using System;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.Explorer.Commands.FileVersions;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Tasks;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using Xunit;
using static DorviVio.Windows.Explorer.Tests.SoapAnswer;

// The settings, the SOAP handlers and the local store are process-wide, and the start container's
// tests and the program host's tests both set them up: the tests of this assembly run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The jobs the file commands queue, each run by 001's task as the activity queue
    /// (FileActivityHandler) runs it: the task resolved from the container with the item (as the
    /// handler resolves it), then ProcessMain; against a SOAP answerer on this machine and the local
    /// store (007's ProgramHost: settings, store, sign-in and the container of the program).
    /// </summary>
    [Collection("Program")]
    public class CommandTests : IDisposable
    {
        private readonly ProgramHost _host;
        private readonly LocalServer _server = new LocalServer();
        private readonly ILifetimeScope _scope;
        private bool _serverGone;

        public CommandTests(ProgramHost host)
        {
            _host = host;
            _host.SignIn(_server);
            // 001's tasks, as ExplorerModule registers the types of its Tasks namespace.
            _scope = _host.Container.BeginLifetimeScope(builder => builder.RegisterTypes(
                typeof(CreateFolderTask), typeof(RenameFileTask), typeof(DeleteFilesTask),
                typeof(CheckOutTask), typeof(CheckInTask)));
        }

        public void Dispose()
        {
            _scope.Dispose();
            if (!_serverGone)
                _server.Dispose();
        }

        private T TaskFor<T>(FileActivityItem item) where T : FileActivityTask =>
            _scope.Resolve<T>(new TypedParameter(item is RenameFileActivityItem ? typeof(RenameFileActivityItem) : typeof(FileActivityItem), item));

        private static FolderItem NewFolder(string name)
        {
            var root = ProgramHost.File("anchor.txt").Root;
            return new FolderItem(name) { Parent = root, IsFolder = true };
        }

        private ESFiles Record(string name) => _host.Db.FindOneFileByName(@"Docs\" + name);

        private void AddRecord(string name) =>
            _host.Db.AddFile(new ESFiles { Name = @"Docs\" + name, FileName = name, FileURL = "https://files.example/docs/" + name, Action = ESFiles.FILE_CREATE });

        [Fact]
        public void NewFolderIsCreatedOnTheServerInItsParent()
        {
            _server.On("storage.asmx", "CreateFolder", Answer("CreateFolder", "<ResultCode>0</ResultCode>"));
            var item = new FileActivityItem(NewFolder("Plans")) { Action = FileActivityAction.CreateFolder };

            TaskFor<CreateFolderTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Completed, item.Status);
            var request = _server.Requests.Single(r => r.Action == "CreateFolder");
            Assert.Contains("Plans", request.Text);
            Assert.Contains(ProgramHost.StorageToken, request.Text);
        }

        [Fact]
        public void NewFolderInASubfolderTakesAUrlOfItsOwn()
        {
            _server.On("storage.asmx", "CreateFolder", Answer("CreateFolder", "<ResultCode>0</ResultCode>"));
            var parent = NewFolder("Plans");
            parent.FileUrl = "https://files.example/docs/Plans";
            var folder = new FolderItem("2024") { Parent = parent, IsFolder = true };
            var item = new FileActivityItem(folder) { Action = FileActivityAction.CreateFolder };

            TaskFor<CreateFolderTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Completed, item.Status);
            // Later actions on the new folder (a delete, a share) go to this URL.
            Assert.Equal("https://files.example/docs/Plans/2024", folder.FileUrl);
        }

        [Fact]
        public void NewFolderWithANameTheFolderHasFailsWithTheServersMessage()
        {
            _server.On("storage.asmx", "CreateFolder", Answer("CreateFolder", "<ResultCode>-5</ResultCode><ErrorMessage>A folder with this name already exists.</ErrorMessage>"));
            var item = new FileActivityItem(NewFolder("Plans")) { Action = FileActivityAction.CreateFolder };

            TaskFor<CreateFolderTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Failed, item.Status);
            Assert.Contains("already exists", item.ErrorMessage);
            Assert.Equal(FileActivityFailureKind.Generic, item.FailureKind);
        }

        [Fact]
        public void NewFolderWithTheServerGoneFailsAsANetworkFailure()
        {
            var item = new FileActivityItem(NewFolder("Offline")) { Action = FileActivityAction.CreateFolder };
            _server.Dispose();
            _serverGone = true;

            TaskFor<CreateFolderTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Failed, item.Status);
            Assert.Equal(FileActivityFailureKind.Network, item.FailureKind);
        }

        [Fact]
        public void RenameMovesTheFileOnTheServerToTheNewName()
        {
            _server.On("storage.asmx", "MoveFile", Answer("MoveFile", "<ResultCode>0</ResultCode>"));
            var file = ProgramHost.File("draft.txt");
            var item = new RenameFileActivityItem(file, "final.txt") { Action = FileActivityAction.Rename };

            TaskFor<RenameFileTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Completed, item.Status);
            var request = _server.Requests.Single(r => r.Action == "MoveFile");
            Assert.Contains("draft.txt", request.Text);
            Assert.Contains("final.txt", request.Text);
        }

        [Fact]
        public void DeleteRemovesTheFileOnTheServerAndItsLocalRecord()
        {
            AddRecord("old.docx");
            _server.On("storage.asmx", "DeleteFile", Answer("DeleteFile", "<ResultCode>0</ResultCode>"));
            var item = new FileActivityItem(ProgramHost.File("old.docx")) { Action = FileActivityAction.Delete };

            TaskFor<DeleteFilesTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Completed, item.Status);
            Assert.Contains("old.docx", _server.Requests.Single(r => r.Action == "DeleteFile").Text);
            Assert.Null(Record("old.docx"));
        }

        [Fact]
        public void DeleteOfAFileAlreadyGoneFromTheServerCountsAsDeleted()
        {
            AddRecord("gone.docx");
            _server.On("storage.asmx", "DeleteFile", Answer("DeleteFile", "<ResultCode>-6</ResultCode><ErrorMessage>File not found</ErrorMessage>"));
            var item = new FileActivityItem(ProgramHost.File("gone.docx")) { Action = FileActivityAction.Delete };

            TaskFor<DeleteFilesTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Completed, item.Status);
            Assert.Null(Record("gone.docx"));
        }

        [Fact]
        public void CheckOutLocksTheFileAndRecordsTheLockLocally()
        {
            AddRecord("plan.docx");
            _server.On("storage.asmx", "CheckOutFile", Answer("CheckOutFile",
                "<ResultCode>0</ResultCode><Result>true</Result><FileInfo><fileUrl>https://files.example/docs/plan.docx</fileUrl><fileName>plan.docx</fileName><CheckedOutBy>jroe</CheckedOutBy><Locked>true</Locked></FileInfo>"));
            var item = new FileActivityItem(ProgramHost.File("plan.docx")) { Action = FileActivityAction.CheckOut };

            TaskFor<CheckOutTask>(item).ProcessMain();

            Assert.Equal(FileActivityStatus.Completed, item.Status);
            Assert.True(Record("plan.docx").CheckedOutLock);
            Assert.Equal("jroe", Record("plan.docx").CheckedOutBy);
        }

        [Fact]
        public void CheckInSendsTheNotesAndReleasesTheLockLocally()
        {
            AddRecord("budget.xlsx");
            _host.Db.UpdateFile((Files)Record("budget.xlsx"), f => { f.CheckedOutLock = true; f.CheckedOutBy = "jroe"; });
            _server.On("storage.asmx", "CheckInFile", Answer("CheckInFile",
                "<ResultCode>0</ResultCode><Result>true</Result><FileInfo><fileUrl>https://files.example/docs/budget.xlsx</fileUrl><fileName>budget.xlsx</fileName><Locked>false</Locked></FileInfo>"));
            var item = new FileActivityItem(ProgramHost.File("budget.xlsx"))
            {
                Action = FileActivityAction.CheckIn,
                Parameters = new CheckInParameters { Notes = "Figures for May", RetainCheckOut = false }
            };

            TaskFor<CheckInTask>(item).ProcessMain();

            Assert.True(FileActivityStatus.Completed == item.Status, item.ErrorMessage);
            Assert.Contains("Figures for May", _server.Requests.Single(r => r.Action == "CheckInFile").Text);
            Assert.False(Record("budget.xlsx").CheckedOutLock);
        }

        [Fact]
        public void RestoreVersionSwitchesTheFileToTheVersionAndReloadsTheList()
        {
            const string versions = "<StorageVersionInfo><Version>1.0</Version><Size>10</Size></StorageVersionInfo><StorageVersionInfo><Version>2.0</Version><Size>12</Size></StorageVersionInfo>";
            _server.On("dorviviomobile.asmx", "GetVersions", Answer("GetVersions", versions))
                   .On("dorviviomobile.asmx", "SwitchToVersion", Answer("SwitchToVersion", "0;"));
            System.Windows.Application.Current.Resources["StringFileVersionsWindowTitle"] = "Versions of {0}";
            var file = ProgramHost.File("offer.docx");

            // The versions window's state as the main window's scope makes it: the selected file,
            // the main window state (none here) and the window as its view (none here).
            using (var scope = _scope.BeginLifetimeScope(builder =>
            {
                builder.RegisterType<OpenedFilesHandler>();
                builder.RegisterType<FileActivityHandler>().As<IFileActivityHandler>();
                builder.RegisterTypes(typeof(FileVersionsWindowState), typeof(RestoreVersionCommand), typeof(DownloadVersionCommand));
            }))
            {
                var state = scope.Resolve<FileVersionsWindowState>(new TypedParameter(typeof(StorageItem), file),
                    new TypedParameter(typeof(IMainWindowState), null), new TypedParameter(typeof(IView), null));
                SpinWait.SpinUntil(() => state.Versions.Count == 2, TimeSpan.FromSeconds(10));

                ((RestoreVersionCommand)state.RestoreVersionCommand).ExecuteAsync(state.Versions.Single(v => v.VersionNo == "1.0")).Wait();

                var request = _server.Requests.Single(r => r.Action == "SwitchToVersion");
                Assert.Contains("offer.docx", request.Text);
                Assert.Contains(">1.0<", request.Text);
                Assert.Equal(2, _server.Requests.Count(r => r.Action == "GetVersions"));
            }
        }
    }
}
