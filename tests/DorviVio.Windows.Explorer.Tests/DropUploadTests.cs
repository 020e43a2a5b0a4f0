using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Autofac;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.ThirdSight.Tests;
using GalaSoft.MvvmLight.Messaging;
using GongSolutions.Wpf.DragDrop;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// Files dragged from Explorer onto a folder of the main window: the drag-and-drop stand-in
    /// hands WPF's data object and the folder under the pointer to MainWindowState's IDropTarget,
    /// as done here without WPF. The window's view model is the one the main window's controller
    /// resolves at the start (the program host's container with ExplorerModule and 006's
    /// SyncModule; a view in place of the window), and the upload is queued on the app's activity
    /// queue (FileActivityHandler).
    /// </summary>
    [Collection("Program")]
    public class DropUploadTests
    {
        private readonly ProgramHost _host;

        public DropUploadTests(ProgramHost host)
        {
            _host = host;
        }

        [Fact]
        public void Files_dropped_on_a_folder_in_the_tree_are_queued_for_upload_into_that_folder()
        {
            var plan = Path.Combine(_host.Uploads, "plan.docx");
            File.WriteAllText(plan, "plan");
            using (var scope = StartLinkTests.MainWindowScope(_host, builder => builder.RegisterInstance(new Messenger()).As<IMessenger>()))
            {
                // As the start (App.OnStartup) takes the queue and makes the main window.
                var queue = StartContainerTests.AppQueue(scope);
                var view = new TestView { Answer = MessageBoxResult.Yes };
                var window = StartLinkTests.MainWindow(scope, null, view);
                // The window lists the drive; "Reports" is a folder in its tree.
                var drive = new RootItem(ProgramHost.Drive());
                var reports = new FolderItem("Reports") { Parent = drive, FileUrl = "https://files.example/docs/Reports", IsFolder = true };
                drive.Folders.Add(reports);
                window.FoldersTree.Add(drive);
                window.CurrentFolder = drive;

                // What the stand-in fills for a drop of a file from Explorer on "Reports" in the tree.
                var dropInfo = new DropInfo(new DataObject(DataFormats.FileDrop, new[] { plan }), null)
                {
                    TargetCollection = drive.Folders,
                    TargetItem = reports,
                };
                ((IDropTarget)window).Drop(dropInfo);

                Assert.Equal(new[] { "You are going upload file(s) to Reports. Proceed ?" }, view.Messages);
                Assert.True(SpinWait.SpinUntil(() => queue.QueueItems.Any(), TimeSpan.FromSeconds(10)));
                var upload = queue.QueueItems.Single();
                Assert.Equal(FileActivityAction.Upload, upload.Action);
                Assert.Equal(plan, upload.LocalPath);
                Assert.Same(reports, upload.StorageItem.Parent);
                Assert.Equal("https://files.example/docs/Reports/plan.docx", upload.StorageItem.FileUrl);
            }
        }

        [Fact]
        public void A_file_of_a_drive_dropped_with_no_effect_on_a_folder_with_no_root_is_offered_as_a_copy()
        {
            using (var scope = StartLinkTests.MainWindowScope(_host, builder => builder.RegisterInstance(new Messenger()).As<IMessenger>()))
            {
                StartContainerTests.AppQueue(scope);
                var view = new TestView { Answer = MessageBoxResult.No };
                var window = StartLinkTests.MainWindow(scope, null, view);
                // A file of the drive's folder "Reports", dropped on a folder that has no root.
                var reports = new FolderItem("Reports") { Parent = new RootItem(ProgramHost.Drive()), IsFolder = true };
                var file = new FileItem("plan.docx") { Parent = reports };
                var archive = new FolderItem("Archive") { IsFolder = true };
                var dropInfo = new DropInfo(file, null)
                {
                    TargetCollection = new System.Collections.ObjectModel.ObservableCollection<FolderItem> { archive },
                    TargetItem = archive,
                };
                ((IDropTarget)window).Drop(dropInfo);

                Assert.Equal(new[] { "You are going copy file(s) to Archive. Proceed ?" }, view.Messages);
            }
        }

        [Fact]
        public void A_folder_dropped_with_no_effect_onto_itself_is_not_offered_for_a_paste()
        {
            using (var scope = StartLinkTests.MainWindowScope(_host, builder => builder.RegisterInstance(new Messenger()).As<IMessenger>()))
            {
                StartContainerTests.AppQueue(scope);
                var view = new TestView { Answer = MessageBoxResult.No };
                var window = StartLinkTests.MainWindow(scope, null, view);
                // "Reports", a folder in the drive's tree, dragged and dropped onto itself.
                var drive = new RootItem(ProgramHost.Drive());
                var reports = new FolderItem("Reports") { Parent = drive, FileUrl = "https://files.example/docs/Reports", IsFolder = true };
                drive.Folders.Add(reports);
                window.FoldersTree.Add(drive);
                ((IDropTarget)window).Drop(new DropInfo(reports, null) { TargetCollection = drive.Folders, TargetItem = reports });

                Assert.Empty(view.Messages);
            }
        }

        [Fact]
        public void Files_dropped_with_no_effect_on_a_folder_of_a_backup_drive_are_not_offered_for_upload()
        {
            var plan = Path.Combine(_host.Uploads, "plan.docx");
            File.WriteAllText(plan, "plan");
            using (var scope = StartLinkTests.MainWindowScope(_host, builder => builder.RegisterInstance(new Messenger()).As<IMessenger>()))
            {
                StartContainerTests.AppQueue(scope);
                var view = new TestView { Answer = MessageBoxResult.No };
                var window = StartLinkTests.MainWindow(scope, null, view);
                // The drive is the user's backup; "Reports" is a folder in its tree.
                var info = ProgramHost.Drive();
                info.IsUserBackup = true;
                var drive = new RootItem(info);
                var reports = new FolderItem("Reports") { Parent = drive, FileUrl = "https://files.example/docs/Reports", IsFolder = true };
                drive.Folders.Add(reports);
                window.FoldersTree.Add(drive);
                ((IDropTarget)window).Drop(new DropInfo(new DataObject(DataFormats.FileDrop, new[] { plan }), null) { TargetCollection = drive.Folders, TargetItem = reports });

                Assert.Empty(view.Messages);
            }
        }
    }
}
