using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Autofac;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// A rename typed in the main window's file grid: the grid's commit (CellEditEnding, through
    /// RenameFileEnding) hands the edited item and the edit box's Tag, the title before the edit, to
    /// the window state, which queues the rename on the app's activity queue. The window state's
    /// constructor builds WPF parts Mono lacks, so the state here is one whose constructor has not
    /// run, listing the folder's files; the queue is the app's FileActivityHandler.
    /// </summary>
    [Collection("Program")]
    public class GridRenameTests
    {
        private readonly ProgramHost _host;

        public GridRenameTests(ProgramHost host)
        {
            _host = host;
        }

        [Fact]
        public void The_grids_commit_of_a_typed_title_queues_the_rename_of_the_file_to_that_name()
        {
            using (var scope = _host.Container.BeginLifetimeScope(builder =>
            {
                builder.RegisterType<OpenedFilesHandler>();
                builder.RegisterType<FileActivityHandler>();
            }))
            {
                var queue = StartContainerTests.AppQueue(scope);
                var file = ProgramHost.File("draft.txt");
                var window = (MainWindowState)FormatterServices.GetUninitializedObject(typeof(MainWindowState));
                window.FilesList = new ObservableCollection<StorageItem> { file, ProgramHost.File("notes.txt") };

                var commit = typeof(MainWindowState).GetMethod("CommitGridTitleEdit", BindingFlags.Instance | BindingFlags.NonPublic);
                // An emptied name (nothing left once trailing dots and spaces go) keeps the cell
                // open and queues nothing.
                file.Title = " . ";
                Assert.False((bool)commit.Invoke(window, new object[] { file, "draft.txt" }));
                Assert.Empty(queue.QueueItems);

                // The cell's binding has written the typed title to the item (trailing dots and
                // spaces are dropped from the name sent).
                file.Title = "final.txt. ";
                var committed = (bool)commit.Invoke(window, new object[] { file, "draft.txt" });

                Assert.True(committed);
                var rename = Assert.IsType<RenameFileActivityItem>(queue.QueueItems.Single());
                Assert.Equal(FileActivityAction.Rename, rename.Action);
                Assert.Same(file, rename.StorageItem);
                Assert.Equal("final.txt", rename.NewName);
                // The item keeps its server name until the rename is done.
                Assert.Equal("draft.txt", file.Title);
            }
        }
    }
}
