using System;
using System.IO;
using Xunit;

namespace DorviVio.Windows.ContextMenuEx.Tests
{
    /// <summary>
    /// The menu ExplorerContextMenuExtension builds. Selections inside the sync folder hold two
    /// items, so that no question goes to the app's window (the extension asks it about a single
    /// item only).
    /// </summary>
    public class ContextMenuTests : IClassFixture<MenuFixture>
    {
        private readonly MenuFixture _f;

        public ContextMenuTests(MenuFixture fixture)
        {
            _f = fixture;
        }

        [Fact]
        public void FilesInADriveAreOfferedForSharingWhereTheDrivesPolicyAllowsIt()
        {
            var docs = _f.SyncFolder + @"\Docs\";
            Assert.Equal(new[] { "MELNOLIX Share", "  Share" }, _f.Menu(_f.Make(docs + "a.txt"), _f.Make(docs + "b.txt")));

            // A drive signed in with other credentials is never shared from here; Team's policy
            // allows no sharing.
            Assert.Empty(_f.Menu(_f.Make(_f.SyncFolder + @"\Alias\a.txt"), _f.Make(_f.SyncFolder + @"\Alias\b.txt")));
            Assert.Empty(_f.Menu(_f.Make(_f.SyncFolder + @"\Team\a.txt"), _f.Make(_f.SyncFolder + @"\Team\b.txt")));
        }

        [Fact]
        public void FoldersInsideTheSyncFolderGetNoMenu()
        {
            Assert.Empty(_f.Menu(_f.Make(_f.SyncFolder + @"\Docs\p\"), _f.Make(_f.SyncFolder + @"\Docs\q\")));
            Assert.Empty(_f.Menu(_f.Make(_f.SyncFolder + @"\Docs\")));
            Assert.Empty(_f.Menu(_f.Make(_f.SyncFolder + @"\")));
        }

        [Fact]
        public void AFolderOutsideIsOfferedToTheDrivesItCanSyncToAndToTheBackup()
        {
            var folder = _f.Make(Path.Combine(_f.Root, "outside") + @"\");

            Assert.Equal(new[]
            {
                "Add Folder to MELNOLIX Share Sync",
                "  Me [Me]",
                "  ----",
                "  Alias [Alias]",
                "  Docs [Docs]",
                "  ----",
                "  Team [Team]",
                "Add Folder to MELNOLIX Share Backup [Backup]",
            }, _f.Menu(folder));
        }

        [Fact]
        public void AFolderBesideTheSyncFolderWhoseNameBeginsWithItsNameIsOfferedLikeAnyFolderOutside()
        {
            var beside = _f.Make(_f.SyncFolder + @" Archive\");

            Assert.Equal(_f.Menu(_f.Make(Path.Combine(_f.Root, "outside") + @"\")), _f.Menu(beside));
        }

        [Fact]
        public void AFileOrAKnownFolderOutsideGetsNoMenu()
        {
            Assert.Empty(_f.Menu(_f.Make(Path.Combine(_f.Root, "outside.txt"))));
            Assert.Empty(_f.Menu(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)));
        }
    }
}
