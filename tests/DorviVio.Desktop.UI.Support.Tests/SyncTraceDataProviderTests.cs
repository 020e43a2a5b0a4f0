using System.Collections.Generic;
using System.Linq;
using DorviVio.Desktop.UI.Support.Entity;
using DorviVio.Desktop.UI.Support.Provider;
using DorviVio.Desktop.UI.Support.ViewModel;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace DorviVio.Desktop.UI.Support.Tests
{
    public class SyncTraceDataProviderTests
    {
        private readonly SyncTraceDataProvider _provider = new SyncTraceDataProvider(NullLogger<SyncTraceDataProvider>.Instance);
        private readonly List<FolderDataEntity> _updated = new List<FolderDataEntity>();

        public SyncTraceDataProviderTests()
        {
            _provider.folderUpdated += (driveId, folder) => _updated.Add(folder);
        }

        private static DriveDataEntity Drive(string id, string name) =>
            new DriveDataEntity { Drive = new DriveEntity { Id = id, Name = name }, Name = name, Url = name };

        private static FolderDataEntity Folder(string url, params SyncTraceDataEntity[] items)
        {
            var folder = new FolderDataEntity { Url = url };
            foreach (var item in items)
                folder.Add(item);
            return folder;
        }

        [Fact]
        public void RootResult_AddsOnlyItemsNotAlreadyThere()
        {
            var drive = Drive("d1", "Docs");
            _provider.AddDrive(drive);

            _provider.ProcessFolder("d1", Folder("Docs", new FileDataEntity { Url = "Docs/a" }, Folder("Docs/sub")));
            _provider.ProcessFolder("d1", Folder("Docs", new FileDataEntity { Url = "Docs/a" }, new FileDataEntity { Url = "Docs/b" }));

            Assert.Equal(new[] { "Docs/a", "Docs/sub", "Docs/b" }, drive.Items.Select(i => i.Url));
            Assert.Equal(new[] { drive, drive }, _updated);
        }

        [Fact]
        public void NestedResult_LandsInFolderFoundThroughUrlPrefix()
        {
            var drive = Drive("d1", "Docs");
            _provider.AddDrive(drive);
            var deep = Folder("Docs/sub/deep");
            _provider.ProcessFolder("d1", Folder("Docs", new FileDataEntity { Url = "Docs/x" }, Folder("Docs/sub", deep)));

            _provider.ProcessFolder("d1", Folder("Docs/sub/deep", new FileDataEntity { Url = "Docs/sub/deep/f" }));

            Assert.Equal("Docs/sub/deep/f", Assert.Single(deep.Items).Url);
            Assert.Same(deep, _updated.Last());
        }

        [Fact]
        public void UnknownDriveOrFolder_IsIgnored()
        {
            _provider.AddDrive(Drive("d1", "Docs"));

            _provider.ProcessFolder("other", Folder("Docs", new FileDataEntity { Url = "Docs/a" }));
            _provider.ProcessFolder("d1", Folder("Docs/missing", new FileDataEntity { Url = "Docs/missing/a" }));

            Assert.Empty(_updated);
            Assert.Empty(_provider.Drives.Single().Items);
        }

        [Fact]
        public void AddingDriveAgain_ReplacesItsData()
        {
            var added = new List<DriveDataEntity>();
            _provider.driveAdded += added.Add;
            var first = Drive("d1", "Docs");
            _provider.AddDrive(first);
            _provider.ProcessFolder("d1", Folder("Docs", new FileDataEntity { Url = "Docs/a" }));

            var second = Drive("d1", "Docs");
            _provider.AddDrive(second);

            Assert.Same(second, Assert.Single(_provider.Drives));
            Assert.Empty(second.Items);
            Assert.Equal(new[] { first, second }, added);
        }

        [Fact]
        public void WindowOfSecondDrive_ShowsNoFoldersOfTheFirst()
        {
            _provider.AddDrive(Drive("d1", "Docs"));
            _provider.ProcessFolder("d1", Folder("Docs", new FileDataEntity { Url = "Docs/a" }));

            // A row is posted to the application's dispatcher, which a test run has not: a row of
            // the first drive would fail here.
            var window = new SyncTraceViewModel(_provider, new DriveEntity { Id = "d2", Name = "Team" });

            Assert.Empty(window.Items);
        }

        [Fact]
        public void ResultsOfOneDrive_ReachNoWindowOfAnother()
        {
            var window = new SyncTraceViewModel(_provider, new DriveEntity { Id = "d1", Name = "Docs" });
            _provider.AddDrive(Drive("d1", "Docs"));
            _provider.AddDrive(Drive("d2", "Team"));

            // As above, a row posted to this window would fail here.
            _provider.ProcessFolder("d2", Folder("Team", new FileDataEntity { Url = "Team/a" }));

            Assert.Empty(window.Items);
        }

        [Fact]
        public void Folder_AcceptsOnlyFilesAndFolders()
        {
            Assert.Throws<System.ArgumentException>(() => new FolderDataEntity().Add(new SyncTraceDataEntity()));
        }
    }
}
