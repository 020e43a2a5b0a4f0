using System;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.ThirdSight.Tests;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// Files copied in the main window and pasted into another folder of the same drive, through
    /// the window's clipboard commands; the window's view model is the one the main window's
    /// controller resolves at the start (as in DropUploadTests), and the copy is queued on the
    /// app's activity queue.
    /// </summary>
    [Collection("Program")]
    public class ClipboardPasteTests
    {
        private readonly ProgramHost _host;

        public ClipboardPasteTests(ProgramHost host)
        {
            _host = host;
        }

        [Fact]
        public void Two_copied_files_pasted_into_a_folder_queue_their_copy_into_it()
        {
            using (var scope = StartLinkTests.MainWindowScope(_host, builder => builder.RegisterInstance(new Messenger()).As<IMessenger>()))
            {
                var queue = StartContainerTests.AppQueue(scope);
                var view = new TestView();
                var window = StartLinkTests.MainWindow(scope, null, view);
                var drive = new RootItem(ProgramHost.Drive());
                var drafts = new FolderItem("Drafts") { Parent = drive, FileUrl = "https://files.example/docs/Drafts", IsFolder = true };
                var reports = new FolderItem("Reports") { Parent = drive, FileUrl = "https://files.example/docs/Reports", IsFolder = true };
                var files = new[] { "a.txt", "b.txt" }.Select(n => new FileItem(n) { Parent = drafts, FileUrl = "https://files.example/docs/Drafts/" + n }).ToList();

                window.ClipboardCopyFromStorageCommand.Execute(files.Cast<object>().ToList());
                window.ClipboardPasteToStorageCommand.Execute(reports);

                Assert.Empty(view.Messages);
                Assert.True(SpinWait.SpinUntil(() => queue.QueueItems.Any(), TimeSpan.FromSeconds(10)));
                var copy = Assert.IsType<CopyMoveFileActivityItem>(queue.QueueItems.Single());
                Assert.Equal(FileActivityAction.CopyMove, copy.Action);
                Assert.Equal(files, copy.Files);
                Assert.Same(reports, copy.DestinationFolder);
                Assert.False(copy.IsMove);
                Assert.True(copy.IsSameStorage);
            }
        }
    }
}
