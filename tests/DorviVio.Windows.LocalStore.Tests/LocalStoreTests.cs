using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.LocalStore.Messaging;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace DorviVio.Windows.LocalStore.Tests
{
    /// <summary>
    /// Each test opens a new database through DbContextHelper, as the program does, in a temporary
    /// folder standing for the executable's folder.
    /// </summary>
    public class LocalStoreTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "localstore-" + Guid.NewGuid().ToString("N"));
        private readonly Messenger _messenger = new Messenger();
        private readonly DbContextHelper _helper;
        private readonly bool _initialized;

        public LocalStoreTests()
        {
            Directory.CreateDirectory(_folder);
            _helper = new DbContextHelper(Path.Combine(_folder, "Explorer.exe"), _messenger);
            _initialized = _helper.DoInitializeDb();
        }

        public void Dispose()
        {
            _helper.DownloadsDb?.Dispose();
            Directory.Delete(_folder, true);
        }

        private DownloadsDbContext Db => _helper.DownloadsDb;

        private List<string> Tables()
        {
            using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(_folder, "downloads.syncstate")))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
                var names = new List<string>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        names.Add(reader.GetString(0));
                    }
                }
                return names;
            }
        }

        private static ESFiles File(string name, string url = null)
        {
            return new ESFiles { Name = name, FileName = Path.GetFileName(name), FileURL = url ?? "http://host/" + name.Replace('\\', '/'), Action = ESFiles.FILE_CREATE };
        }

        [Fact]
        public void DoInitializeDb_CreatesEveryTableBesideTheExecutable_AndReopensIt()
        {
            Assert.True(_initialized);
            Assert.Subset(new HashSet<string>(Tables()), new HashSet<string>
            {
                "Files", "FilesInProgress", "RestrictedFolders", "OpenedFiles", "FoldersSettings", "ServerEvents",
                "Conflicts", "SyncOptions", "FileSyncHistory", "FilesHeadCache", "FilesContentCache", "BackupPaths"
            });

            Db.AddFile(File(@"Docs\a.txt"));
            Db.Dispose();
            var reopened = new DbContextHelper(Path.Combine(_folder, "Explorer.exe"), _messenger);
            Assert.True(reopened.DoInitializeDb());
            Assert.True(reopened.DownloadsDb.ExistsFile(@"Docs\a.txt"));
            reopened.DownloadsDb.Dispose();
        }

        [Fact]
        public void CheckUpgradeDb_AddsColumnsMissingFromAnOlderDatabase()
        {
            Db.ExecuteSql("DROP TABLE RestrictedFolders");
            Db.ExecuteSql("CREATE TABLE RestrictedFolders ([Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL, FolderUrl ntext NOT NULL, LastSyncTime datetime NOT NULL)");
            Db.ExecuteSql("DROP TABLE SyncOptions");

            using (var context = _helper.InitFileCacheContext<DownloadsDbContext>())
            {
                Assert.True(context.CheckUpgradeDb());
                context.AddRestrictedFolder(new RestrictedFolder("http://host/A", DateTime.UtcNow) { LastEventId = 7 });
                Assert.Equal(7, context.RestrictedFolderLastEventId("http://host/a"));
                context.AddSyncOptions(new SyncOptions { FileUrl = "http://host/A", IsFolder = true, IsSynced = true });
                Assert.True(context.FindOneSyncOptionsIsSyncedByUrl("http://host/A/b.txt").IsSynced);
            }
        }

        [Fact]
        public void Files_AreAddedFoundRenamedAndRemoved()
        {
            Db.AddFiles(new List<ESFiles> { File(@"Docs\A"), File(@"Docs\A\x.txt"), File(@"Docs\A2\y.txt") });
            Db.AddFile(File(@"Docs\A\x.txt"));

            Assert.Equal(3, Db.FilesCount());
            Assert.True(Db.ExistsFile(@"Docs\A\x.txt"));
            Assert.Equal(3, Db.FindAllFilesStartsWith(@"Docs\A").Count);
            Assert.Equal("http://host/Docs/A/x.txt", Db.FindOneFileByName(@"Docs\A\x.txt").FileURL);

            var renamed = Db.RenameAllFiles(@"Docs\A", @"Docs\B", "http://host/Docs/A", "http://host/Docs/B", true, null);
            Db.SaveChanges();

            Assert.Equal(2, renamed.Count);
            Assert.Null(Db.FindOneFileByName(@"Docs\A\x.txt"));
            var moved = Db.FindOneFileByName(@"Docs\B\x.txt");
            Assert.Equal("http://host/Docs/B/x.txt", moved.FileURL);
            Assert.Equal(@"Docs\B", Db.FindOneFileByOldName(@"Docs\A").Name);
            Assert.True(Db.ExistsFile(@"Docs\A2\y.txt"));

            Assert.NotNull(Db.RemoveFile(@"Docs\B\x.txt"));
            Assert.Null(Db.RemoveFile(@"Docs\B\x.txt"));
            Db.RemoveFilesStartsWith(@"Docs\");
            Assert.Equal(0, Db.FilesCount());
        }

        [Fact]
        public void FilesInProgress_FolderRename_KeepsTheEmptyUrlOfAnEntryNotYetUploaded()
        {
            Db.AddFileInProgress(File(@"Docs\A\x.txt"));
            Db.AddFileInProgress(File(@"Docs\A\new.txt", ""));

            Db.RenameAllFilesInProgress(@"Docs\A", @"Docs\B", "http://host/Docs/A", "http://host/Docs/B", true);
            Db.SaveChanges();

            Assert.Equal("http://host/Docs/B/x.txt", Db.FindOneFileInProgressByName(@"Docs\B\x.txt").FileURL);
            Assert.Equal("", Db.FindOneFileInProgressByName(@"Docs\B\new.txt").FileURL);
        }

        [Fact]
        public void SaveChanges_OfARemovalAnotherContextSavedFirst_EndsWithoutThrowing()
        {
            Db.AddFile(File(@"Docs\m.txt"));
            Db.RemoveFile(@"Docs\m.txt", false);
            using (var other = _helper.InitFileCacheContext<DownloadsDbContext>())
            {
                other.RemoveFile(@"Docs\m.txt");
            }

            Db.SaveChanges();

            Assert.False(Db.HasUnsavedChanges());
        }

        [Fact]
        public void Conflicts_KeepTheirTypeAndHashes_AndAreReplacedByName()
        {
            var conflict = new FilesConflict(File(@"Docs\c.txt")) { ConflictType = ConflictType.KeepBothConflict, LocalHash = "L", RemoteHash = "R" };
            Db.AddConflictFile(conflict);
            Db.AddConflictFile(new FilesConflict(conflict) { ConflictType = ConflictType.MultipleConflict });

            Assert.Equal(1, Db.ConflictFilesCount());
            var found = (FilesConflict)Db.FindOneConflictFileByName(@"Docs\c.txt");
            Assert.Equal(ConflictType.MultipleConflict, found.ConflictType);
            Assert.Equal("R", found.RemoteHash);

            Assert.True(Db.RemoveConflictFile(@"Docs\c.txt"));
            Assert.False(Db.RemoveConflictFile(@"Docs\c.txt"));
            Assert.False(Db.ExistsConflictFile(@"Docs\c.txt"));
        }

        [Fact]
        public void RestrictedFolders_MatchIgnoringCase_CoverSubfolders_AndKeepTheirLastSyncTime()
        {
            var synced = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            Db.AddRestrictedFolder(new RestrictedFolder("http://host/Docs", synced));
            Db.AddRestrictedFolder(new RestrictedFolder("http://host/Docs/Sub", DateTime.UtcNow));

            Assert.Single(Db.GetAllRestrictedFoldersForSite("HTTP://HOST"));
            Assert.True(Db.RestrictedFolderExists("http://HOST/docs/Sub"));
            Assert.True(Db.RestrictedFolderHasFile("http://host/docs/a.txt"));
            Assert.False(Db.RestrictedFolderHasFile("http://host/Other/a.txt"));
            Assert.Equal(synced, Db.RestrictedFolderLastSyncTime("http://host/docs").ToUniversalTime());
            Assert.Equal(DateTime.MinValue, Db.RestrictedFolderLastSyncTime("http://host/Other"));

            var later = synced.AddDays(1);
            Db.UpdateRestrictedFolder(new RestrictedFolder { Id = Db.GetAllRestrictedFoldersForSite("http://host")[0].Id }, f => f.LastSyncTime = later);
            Assert.Equal(later, Db.RestrictedFolderLastSyncTime("http://host/Docs").ToUniversalTime());

            Db.RemoveFolderRestriction(f => f.FolderUrl == "http://host/Docs");
            Assert.False(Db.RestrictedFolderExists("http://host/Docs"));
        }

        [Fact]
        public void FilesCacheTables_AreRecreatedWhenMissing_AndRebuiltWhenTheirColumnsDiffer()
        {
            _helper.FilesCacheDb.Execute("DROP TABLE FilesContentCache");
            _helper.FilesCacheDb.Execute("DROP TABLE FilesHeadCache");
            _helper.FilesCacheDb.Execute("CREATE TABLE FilesHeadCache (Id INTEGER PRIMARY KEY, Url STRING)");

            Assert.True(new FilesCacheDbEx(_helper.FilesCacheDb).DoInitDbForFilesCache());

            var head = new Models.FilesHeadCache { FolderUrl = "http://host/Docs" };
            _helper.FilesCacheDb.Save(head);
            _helper.FilesCacheDb.Save(new Models.FilesContentCache { FilesHeadId = head.Id, FileUrl = "http://host/Docs/a.txt", Name = "a.txt", Size = 3 });
            Assert.Equal("a.txt", _helper.FilesCacheDb.FirstOrDefault<Models.FilesContentCache>("WHERE FilesHeadId=@0", head.Id).Name);
        }

        [Fact]
        public void BackupPaths_AreAddedOnce_AndDeleted()
        {
            var service = new BackupDbService(_helper);
            service.AddBackupPaths(new[] { @"C:\Data", @"C:\Data", @"D:\More" });

            Assert.Equal(new[] { @"C:\Data", @"D:\More" }, service.LoadBackupPathsFromDB().Select(p => p.Path).OrderBy(p => p));
            service.DeleteBackupPath(@"C:\Data");
            Assert.Null(service.LoadBackupPathsFromDB(@"C:\Data"));
        }

        [Fact]
        public void SavedChanges_AreAnnouncedUnderTheContextTag()
        {
            var fileChanges = new List<DbItemChange>();
            var conflictChanges = new List<DbItemChange>();
            _messenger.Register<DbItemMessage<Files>>(this, DownloadsDbContext.TAG, m => fileChanges.Add(m.Change));
            _messenger.Register<DbItemMessage<FilesConflict>>(this, DownloadsDbContext.TAG, m => conflictChanges.Add(m.Change));

            Db.AddFile(File(@"Docs\m.txt"));
            Db.UpdateFile((Files)Db.FindOneFileByName(@"Docs\m.txt"), f => f.ErrorAttempts = 2);
            Db.RemoveFile(@"Docs\m.txt");
            Db.AddConflictFile(File(@"Docs\m.txt"));

            Assert.Equal(new[] { DbItemChange.Added, DbItemChange.Modified, DbItemChange.Deleted }, fileChanges.ToArray());
            Assert.Equal(new[] { DbItemChange.Added }, conflictChanges.ToArray());
        }
    }
}
