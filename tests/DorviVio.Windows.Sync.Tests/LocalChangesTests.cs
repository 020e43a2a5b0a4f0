using System.Collections.Generic;
using System.Linq;
using Autofac;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Timers;
using Xunit;
using Local = DorviVio.Windows.Sync.Tasks.Local;

namespace DorviVio.Windows.Sync.Tests
{
    /// <summary>
    /// What the file system watcher's changes become: FileSystemWatcherService hands its filtered
    /// list to UploadQueueService, which merges it with the watcher's items still queued and
    /// queues the task that sends each change to the server.
    /// </summary>
    [Collection("Sync")]
    public class LocalChangesTests : System.IDisposable
    {
        private readonly SyncHost _host;
        private readonly LocalServer _server = new LocalServer();

        public LocalChangesTests(SyncHost host)
        {
            _host = host;
            _host.SignIn(_server);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private void Known(string relative)
        {
            _host.Db.AddFile(new Files { Name = relative, FileName = relative.Substring(relative.LastIndexOf('\\') + 1), IsFolder = false });
        }

        /// <summary>
        /// A change as FileSystemWatcherService writes it into the list it hands over.
        /// </summary>
        private static FilesInProgress Seen(FilesInProgressAction action, QueueFileAction fileAction, string relative, string oldRelative = "") =>
            new FilesInProgress
            {
                Name = relative,
                FileName = relative.Substring(relative.LastIndexOf('\\') + 1),
                OldName = oldRelative,
                Action = (int)action,
                FileAction = fileAction,
                Type = (int)EsFileType.File,
                EventSource = ESFiles.SYSTEM_WATCHER_EVENT,
            };

        private void Hand(params ESFiles[] seen) =>
            _host.Container.Resolve<UploadQueueService>().EnqueueUploadItems(seen.ToList(), _host.Root, SyncType.FSW);

        [Fact]
        public void NewFileIsUploadedDeletedFileDeletedAndRenamedFileRenamedOnTheServer()
        {
            Known(@"Docs\Inbox\gone.txt");
            Known(@"Docs\Inbox\draft.txt");

            Hand(Seen(FilesInProgressAction.Added, QueueFileAction.BeforeUpload, @"Docs\Inbox\new.txt"),
                 Seen(FilesInProgressAction.Deleted, QueueFileAction.BeforeDownload, @"Docs\Inbox\gone.txt"),
                 Seen(FilesInProgressAction.RenamedMoved, QueueFileAction.Rename, @"Docs\Inbox\final.txt", @"Docs\Inbox\draft.txt"));

            var queued = _host.Queue.Queued;
            Assert.All(queued, i => Assert.IsType<FileActivityFSWSyncItem>(i));
            Assert.Equal(new[] { typeof(Local.UploadStorageFileSyncTask), typeof(Local.DeleteFileSyncTask), typeof(Local.RenameFileSyncTask) },
                         queued.Select(i => i.TaskType));
            Assert.Equal(SyncHost.DriveUrl + "Inbox/final.txt", queued[2].ESFile.FileURL);
        }

        [Fact]
        public void DeleteCancelsTheQueuedChangeOfTheFileAndIsDroppedForAFileNeverSynced()
        {
            Known(@"Docs\Drafts\notes.txt");
            Hand(Seen(FilesInProgressAction.Changed, QueueFileAction.BeforeUpload, @"Docs\Drafts\notes.txt"));

            Hand(Seen(FilesInProgressAction.Deleted, QueueFileAction.BeforeDownload, @"Docs\Drafts\notes.txt"),
                 Seen(FilesInProgressAction.Deleted, QueueFileAction.BeforeDownload, @"Docs\Drafts\scratch.txt"));

            var queued = Assert.Single(_host.Queue.Queued);
            Assert.Equal(typeof(Local.DeleteFileSyncTask), queued.TaskType);
            Assert.Equal(@"Docs\Drafts\notes.txt", queued.ESFile.Name);
        }

        [Fact]
        public void RenameOfAFileWithAQueuedChangeIsSentAndTheChangeUploadedUnderTheNewName()
        {
            Known(@"Docs\Notes\draft.txt");
            Hand(Seen(FilesInProgressAction.Changed, QueueFileAction.BeforeUpload, @"Docs\Notes\draft.txt"));

            Hand(Seen(FilesInProgressAction.RenamedMoved, QueueFileAction.Rename, @"Docs\Notes\final.txt", @"Docs\Notes\draft.txt"));

            var queued = _host.Queue.Queued;
            Assert.Equal(new[] { typeof(Local.RenameFileSyncTask), typeof(Local.UploadStorageFileSyncTask) }, queued.Select(i => i.TaskType));
            Assert.All(queued, i => Assert.Equal(@"Docs\Notes\final.txt", i.ESFile.Name));
        }

        [Fact]
        public void RenameOfAFolderKeepsEachChangeQueuedUnderItUnderTheNewName()
        {
            _host.Db.AddFile(new Files { Name = @"Docs\Reports", FileName = "Reports", IsFolder = true });
            Hand(Seen(FilesInProgressAction.Added, QueueFileAction.BeforeUpload, @"Docs\Reports\may.txt"),
                 Seen(FilesInProgressAction.Added, QueueFileAction.BeforeUpload, @"Docs\Reports\june.txt"));

            var rename = Seen(FilesInProgressAction.RenamedMoved, QueueFileAction.Rename, @"Docs\Reports 2024", @"Docs\Reports");
            rename.Type = (int)EsFileType.Folder;
            Hand(rename);

            var queued = _host.Queue.Queued;
            Assert.Equal(new[] { typeof(Local.RenameFolderSyncTask), typeof(Local.UploadStorageFileSyncTask), typeof(Local.UploadStorageFileSyncTask) },
                         queued.Select(i => i.TaskType));
            Assert.Equal(new[] { @"Docs\Reports 2024", @"Docs\Reports 2024\may.txt", @"Docs\Reports 2024\june.txt" },
                         queued.Select(i => i.ESFile.Name));
        }
    }
}
