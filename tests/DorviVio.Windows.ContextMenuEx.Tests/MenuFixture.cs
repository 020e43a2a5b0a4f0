using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.ContextMenuEx;
using GalsaRio.Common.Helpers.DeviceId;
using Xunit;

namespace DorviVio.Windows.ContextMenuEx.Tests
{
    /// <summary>
    /// One settings folder and sync folder for the run (the extension loads the sync folder and
    /// the drives once per process), and a display for the menu: Mono's WinForms needs X, so
    /// where no DISPLAY is set a virtual one is started (Xvfb, Debian package xvfb).
    /// </summary>
    public sealed class MenuFixture : IDisposable
    {
        private readonly Process _xvfb;

        public string Root { get; } = Path.Combine(Path.GetTempPath(), "cme-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>The sync folder. Paths are built with '\' as the extension splits them; on
        /// Linux such a path is one file name, which serves as well.</summary>
        public string SyncFolder { get; }

        public MenuFixture()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                _xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp") { UseShellExecute = false, RedirectStandardOutput = true });
                Environment.SetEnvironmentVariable("DISPLAY", ":" + _xvfb.StandardOutput.ReadLine());
            }

            Directory.CreateDirectory(Root);
            GalsaRio.Common.Constants.ConfigPath = Root + Path.DirectorySeparatorChar;
            new DeviceIdHelper();
            var home = Path.Combine(Root, "home");
            var config = Configuration.Instance;
            config.UserSettings.HomeFolder = home;
            config.Storages.Add(Drive("Docs", StorageAccess.Owner, sharing: true));
            config.Storages.Add(Drive("Alias", StorageAccess.Contributor, sharing: true, s => s.UseAlterAuth = true));
            config.Storages.Add(Drive("Me", StorageAccess.Owner, sharing: false, s => s.IsUserPersonal = true));
            config.Storages.Add(Drive("Team", StorageAccess.Author, sharing: false, s => s.IsShared = true));
            config.Storages.Add(Drive("Viewed", StorageAccess.Reader, sharing: false));
            config.Storages.Add(Drive("Unsynced", StorageAccess.Owner, sharing: false, s => s.PolicySettings.DesktopSync = false));
            config.Storages.Add(Drive("Backup", StorageAccess.Owner, sharing: false, s => s.IsUserBackup = true));
            Configuration.Save();
            SyncFolder = DorviVio.Windows.Common.Constants.GetDorviVioFolderForHome(home);
        }

        private static StorageSettings Drive(string name, StorageAccess access, bool sharing, Action<StorageSettings> more = null)
        {
            var storage = new StorageSettings
            {
                Name = name,
                Access = access,
                PolicySettings = new DrivePolicySettings { DesktopSync = true, InternalSharing = sharing }
            };
            more?.Invoke(storage);
            return storage;
        }

        /// <summary>Makes the folder (ending in '\') or file and returns its path.</summary>
        public string Make(string path)
        {
            if (path.EndsWith("\\"))
            {
                return Directory.CreateDirectory(path.TrimEnd('\\')).FullName;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "x");
            return path;
        }

        /// <summary>What Explorer gets for the selection: the menu's items, a level indented by two spaces.</summary>
        public string[] Menu(params string[] selection)
        {
            var extension = new ExplorerContextMenuExtension();
            extension.Initialize(selection);
            return Describe(extension.QueryCreateMenu().Items, "").ToArray();
        }

        private static System.Collections.Generic.IEnumerable<string> Describe(ToolStripItemCollection items, string indent)
        {
            foreach (ToolStripItem item in items)
            {
                yield return indent + (item is ToolStripSeparator ? "----" : item.Text + (item.Tag != null ? " [" + item.Tag + "]" : ""));
                if (item is ToolStripMenuItem menuItem)
                {
                    foreach (var line in Describe(menuItem.DropDownItems, indent + "  "))
                    {
                        yield return line;
                    }
                }
            }
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
            if (_xvfb != null)
            {
                _xvfb.Kill();
                _xvfb.Dispose();
            }
        }
    }
}
