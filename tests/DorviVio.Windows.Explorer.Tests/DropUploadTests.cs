using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.ThirdSight.Tests;
using GongSolutions.Wpf.DragDrop;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// Files dragged from Explorer onto a folder of the main window: the drag-and-drop stand-in
    /// hands WPF's data object and the folder under the pointer to MainWindowState's IDropTarget,
    /// as done here without WPF. The window state's constructor builds WPF parts Mono lacks, so the
    /// state is one whose constructor has not run, given its view and folder tree. The upload that
    /// follows a Yes (UploadFileHelper.CreateUploadFilesTask) can't run under Mono: its
    /// Dispatcher.Invoke(Action) is missing from Mono's WindowsBase, so the method fails to compile;
    /// the question asked before it names the folder the files would go to.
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
        public void Files_dropped_on_a_folder_in_the_tree_are_offered_for_upload_into_that_folder()
        {
            var plan = Path.Combine(_host.Uploads, "plan.docx");
            File.WriteAllText(plan, "plan");
            var drive = new RootItem(ProgramHost.Drive());
            var reports = new FolderItem("Reports") { Parent = drive, FileUrl = "https://files.example/docs/Reports", IsFolder = true };
            drive.Folders.Add(reports);
            var view = new TestView { Answer = MessageBoxResult.No };
            var window = (MainWindowState)FormatterServices.GetUninitializedObject(typeof(MainWindowState));
            typeof(MainWindowState).GetProperty(nameof(MainWindowState.View)).SetValue(window, view);
            window.FoldersTree = new ObservableCollection<RootItem> { drive };

            // What the stand-in fills for a drop of a file from Explorer on "Reports" in the tree.
            var dropInfo = new DropInfo(new DataObject(DataFormats.FileDrop, new[] { plan }), null)
            {
                TargetCollection = drive.Folders,
                TargetItem = reports,
            };
            ((IDropTarget)window).Drop(dropInfo);

            Assert.Equal(new[] { "You are going upload file(s) to Reports. Proceed ?" }, view.Messages);
        }
    }
}
