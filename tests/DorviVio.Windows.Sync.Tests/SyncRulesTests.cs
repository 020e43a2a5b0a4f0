using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Autofac;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Tasks;
using DorviVio.Windows.Sync.Timers;
using Xunit;
using Remote = DorviVio.Windows.Sync.Tasks.Remote;

namespace DorviVio.Windows.Sync.Tests
{
    /// <summary>
    /// Which side wins: a FolderSyncTask run on a synced folder compares the server's list with
    /// the local files and what the local store last recorded of both, and queues one task per
    /// item that needs one.
    /// </summary>
    [Collection("Sync")]
    public class FolderSyncRulesTests : IDisposable
    {
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";
        private static readonly DateTime Synced = new DateTime(2024, 3, 1, 9, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime Edited = new DateTime(2024, 3, 5, 9, 0, 0, DateTimeKind.Utc);

        private readonly SyncHost _host;
        private readonly LocalServer _server = new LocalServer();

        public FolderSyncRulesTests(SyncHost host)
        {
            _host = host;
            _host.SignIn(_server);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        /// <summary>
        /// A file as the last sync left it: on disk with its time, and in the store with the local
        /// and server size and time it had then.
        /// </summary>
        private void SyncedFile(string folder, string name, string content)
        {
            var relative = $@"Docs\{folder}\{name}";
            var path = _host.LocalPath(relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            File.SetLastWriteTimeUtc(path, Synced);
            _host.Db.AddFile(new Files
            {
                Name = relative,
                FileName = name,
                FileURL = SyncHost.DriveUrl + folder + "/" + name,
                IsFolder = false,
                LocalSize = content.Length,
                LocalLMT = Synced,
                ServerSize = content.Length,
                ServerLMT = GalsaRio.Common.Utils.DateTimeUtil.DateTimeToUnixTimestamp(Synced),
            });
        }

        private void EditLocally(string folder, string name, string content)
        {
            var path = _host.LocalPath($@"Docs\{folder}\{name}");
            File.WriteAllText(path, content);
            File.SetLastWriteTimeUtc(path, Edited);
        }

        /// <summary>
        /// One item of the server's GetFiles answer.
        /// </summary>
        private static string Item(string folder, string name, long size, DateTime modified, string extra = "") =>
            $"<ESFileInfo><fileUrl>{SyncHost.DriveUrl}{folder}/{name}</fileUrl><fileName>{name}</fileName>" +
            $"<lastModificationTime>{modified:yyyy-MM-ddTHH:mm:ssZ}</lastModificationTime><creationTime>{Synced:yyyy-MM-ddTHH:mm:ssZ}</creationTime>" +
            $"<isDirectory>false</isDirectory>{extra}<fileSize>{size}</fileSize></ESFileInfo>";

        /// <summary>
        /// Answers the folder's GetFiles with the items, runs its FolderSyncTask and returns the
        /// task type queued for each item, by file name.
        /// </summary>
        private ILookup<string, Type> Sync(string folder, params string[] items)
        {
            _server.On("storage.asmx", "GetFiles",
                $"<GetFilesResponse{Tempuri}><GetFilesResult><ResultCode>0</ResultCode><Result>{string.Concat(items)}</Result></GetFilesResult></GetFilesResponse>");
            var folderItem = _host.SyncedFolder(folder);

            _host.Run(new FileActivitySyncItem(typeof(FolderSyncTask), folderItem));

            return _host.Queue.Queued.ToLookup(i => i.StorageItem.Title, i => i.TaskType);
        }

        [Fact]
        public void ServerChangeIsDownloadedLocalChangeUploadedAndUnchangedLeftAlone()
        {
            SyncedFile("Plans", "server.txt", "v1");
            SyncedFile("Plans", "local.txt", "v1");
            SyncedFile("Plans", "same.txt", "v1");
            EditLocally("Plans", "local.txt", "v2 local");

            var queued = Sync("Plans",
                Item("Plans", "server.txt", 9, Edited),
                Item("Plans", "local.txt", 2, Synced),
                Item("Plans", "same.txt", 2, Synced),
                Item("Plans", "new.txt", 5, Edited));

            Assert.Equal(new[] { typeof(DownloadStorageFileSyncTask) }, queued["server.txt"]);
            Assert.Equal(new[] { typeof(Remote.UploadStorageFileSyncTask) }, queued["local.txt"]);
            Assert.Empty(queued["same.txt"]);
            Assert.Equal(new[] { typeof(DownloadStorageFileSyncTask) }, queued["new.txt"]);
        }

        [Fact]
        public void ChangeOnBothSidesIsAConflictUnlessBothEndedTheSame()
        {
            SyncedFile("Budget", "clash.txt", "v1");
            SyncedFile("Budget", "agreed.txt", "v1");
            EditLocally("Budget", "clash.txt", "v2 local");
            EditLocally("Budget", "agreed.txt", "v2 both");

            var queued = Sync("Budget",
                Item("Budget", "clash.txt", 9, Edited.AddHours(1)),
                Item("Budget", "agreed.txt", 7, Edited));

            Assert.Equal(new[] { typeof(Remote.ConflictFileSyncTask) }, queued["clash.txt"]);
            // The local copy already is the server's: the server side wins, nothing is uploaded.
            Assert.Equal(new[] { typeof(DownloadStorageFileSyncTask) }, queued["agreed.txt"]);
        }

        [Fact]
        public void ChangeOnBothSidesOfAFileWhoseNameEndsInDigitsIsAConflict()
        {
            // Not a local copy: the name carries no "_" and user name before its number.
            SyncedFile("Board", "minutes07.txt", "v1");
            EditLocally("Board", "minutes07.txt", "v2 local");

            var queued = Sync("Board", Item("Board", "minutes07.txt", 9, Edited.AddHours(1)));

            Assert.Equal(new[] { typeof(Remote.ConflictFileSyncTask) }, queued["minutes07.txt"]);
        }

        [Fact]
        public void ServerDeleteAndRenameAreRepeatedLocallyAndAFileGoneFromTheListIsDeleted()
        {
            SyncedFile("Archive", "removed.txt", "v1");
            SyncedFile("Archive", "old-name.txt", "v1");
            SyncedFile("Archive", "missing.txt", "v1");

            var queued = Sync("Archive",
                Item("Archive", "removed.txt", 2, Synced, "<isDeleted>true</isDeleted>"),
                Item("Archive", "new-name.txt", 2, Synced, $"<Action>Rename</Action><oldFileUrl>{SyncHost.DriveUrl}Archive/old-name.txt</oldFileUrl>"));

            Assert.Equal(new[] { typeof(Remote.DeleteFileSyncTask) }, queued["removed.txt"]);
            Assert.Equal(new[] { typeof(Remote.RenameFileSyncTask) }, queued["new-name.txt"]);
            // First sync of the folder (no cursor stored): a file the store knows and the server
            // no longer lists is deleted.
            Assert.Equal(new[] { typeof(Remote.DeleteFileSyncTask) }, queued["missing.txt"]);
        }

        [Fact]
        public void OnTheEventApiAChangeAfterTheStoredCursorIsApplied()
        {
            // A server of the event API (7.2.2), and a folder synced before up to event 40: the
            // server answers the event after it, with its own latest id.
            using (var server = new LocalServer())
            {
                server.On("dorviviows.asmx", "GetVersion", $"<GetVersionResponse{Tempuri}><GetVersionResult>7.2.2.0</GetVersionResult></GetVersionResponse>");
                _host.SignIn(server);
                var folderItem = _host.SyncedFolder("Tasks");
                _host.Db.AddFolderSettings(new FolderSettings { FolderUrl = folderItem.FileUrl, LastSyncTime = Synced, LastEventId = 40 });
                server.On("storage.asmx", "GetFiles",
                    $"<GetFilesResponse{Tempuri}><GetFilesResult><ResultCode>0</ResultCode><Result>{Item("Tasks", "todo.txt", 5, Edited, "<eventId>41</eventId>")}</Result>" +
                    "<LastEventId>41</LastEventId></GetFilesResult></GetFilesResponse>");

                _host.Run(new FileActivitySyncItem(typeof(FolderSyncTask), folderItem));

                var queued = Assert.Single(_host.Queue.Queued);
                Assert.Equal("todo.txt", queued.StorageItem.Title);
                Assert.Equal(typeof(DownloadStorageFileSyncTask), queued.TaskType);
            }
        }

        [Fact]
        public void QueuedDownloadWritesTheServerCopyAndRecordsItAsInStep()
        {
            // A file new on the server: replacing an existing local file goes through the Windows
            // API, which Mono has not.
            var content = Encoding.UTF8.GetBytes("Agenda, second version.");
            Sync("Minutes", Item("Minutes", "agenda.txt", content.Length, Edited));
            _server.OnPage("DownloadStorageFile.ashx", LocalServer.Content(content));

            _host.Run(Assert.Single(_host.Queue.Queued));

            var path = _host.LocalPath(@"Docs\Minutes\agenda.txt");
            Assert.Equal(content, File.ReadAllBytes(path));
            Assert.Equal(Edited, File.GetLastWriteTimeUtc(path));
            var record = _host.Db.FindOneFileByName(@"Docs\Minutes\agenda.txt");
            Assert.Equal(content.Length, record.ServerSize);
            Assert.Equal(content.Length, record.LocalSize);
            Assert.Equal(GalsaRio.Common.Utils.DateTimeUtil.DateTimeToUnixTimestamp(Edited), record.ServerLMT);
            Assert.Equal(Edited, record.LocalLMT.ToUniversalTime());
        }

        [Fact]
        public void CancelledDownloadIsNotRecordedAsInStep()
        {
            Sync("Reports", Item("Reports", "q1.txt", 7, Edited));
            var item = Assert.Single(_host.Queue.Queued);
            var task = (FileActivityTask)_host.Container.Resolve(item.TaskType, new TypedParameter(typeof(FileActivitySyncItem), item));

            // The user cancels the sync before the download completes.
            task.Cancel();
            task.ProcessMain();

            Assert.Equal(FileActivityStatus.Cancelled, item.Status);
            Assert.Null(_host.Db.FindOneFileByName(@"Docs\Reports\q1.txt"));
        }

        [Fact]
        public void QueuedRenameMovesTheLocalFileAndItsRecord()
        {
            SyncedFile("Letters", "draft.txt", "Dear all,");
            Sync("Letters", Item("Letters", "sent.txt", 9, Synced, $"<Action>Rename</Action><eventId>41</eventId><oldFileUrl>{SyncHost.DriveUrl}Letters/draft.txt</oldFileUrl>"));
            _server.On("storage.asmx", "GetFileInfo", $"<GetFileInfoResponse{Tempuri}><GetFileInfoResult><ResultCode>0</ResultCode><Result><fileUrl>{SyncHost.DriveUrl}Letters/sent.txt</fileUrl><fileName>sent.txt</fileName><fileSize>9</fileSize></Result></GetFileInfoResult></GetFileInfoResponse>");

            _host.Run(Assert.Single(_host.Queue.Queued));

            Assert.False(File.Exists(_host.LocalPath(@"Docs\Letters\draft.txt")));
            Assert.Equal("Dear all,", File.ReadAllText(_host.LocalPath(@"Docs\Letters\sent.txt")));
            Assert.Null(_host.Db.FindOneFileByName(@"Docs\Letters\draft.txt"));
            Assert.Equal(SyncHost.DriveUrl + "Letters/sent.txt", _host.Db.FindOneFileByName(@"Docs\Letters\sent.txt").FileURL);
            // The renamed file is on the server, so no upload of it is queued.
            Assert.Empty(_host.Queue.Queued.Skip(1));
        }

        [DllImport("libc")]
        private static extern int symlink(string target, string linkPath);

        [Fact]
        public void QueuedMappedFolderRenameRenamesTheRecordsUnderTheFolder()
        {
            // "Maps" is a folder mapped in from elsewhere (a link), with a file the last sync
            // recorded, beside a folder "Maps old"; the server renamed "Maps" to "Charts". Off
            // Windows, Path.Combine joins the new path's drive name with "/", so that folder is made.
            var elsewhere = Path.Combine(ProgramHost.Dir, "elsewhere");
            Directory.CreateDirectory(elsewhere);
            Directory.CreateDirectory(Path.Combine(_host.Root, "Docs"));
            Assert.Equal(0, symlink(elsewhere, _host.LocalPath(@"Docs\Atlas\Maps")));
            SyncedFile(@"Atlas\Maps", "north.txt", "v1");
            SyncedFile(@"Atlas\Maps old", "south.txt", "v1");
            var record = _host.Db.FindOneFileByName(@"Docs\Atlas\Maps\north.txt");
            var beside = _host.Db.FindOneFileByName(@"Docs\Atlas\Maps old\south.txt");

            Sync("Atlas", $"<ESFileInfo><fileUrl>{SyncHost.DriveUrl}Atlas/Maps</fileUrl><fileName>Maps</fileName><isDirectory>true</isDirectory>" +
                          $"<newFileUrl>{SyncHost.DriveUrl}Atlas/Charts</newFileUrl></ESFileInfo>");
            _host.Run(_host.Queue.Queued.Single(i => i.TaskType == typeof(Remote.RenameMappedFolderSyncTask)));

            Assert.Equal(Path.Combine("Docs", @"Atlas\Charts") + @"\north.txt", record.Name);
            Assert.Equal(@"Docs\Atlas\Maps old\south.txt", beside.Name);
        }
    }
}
