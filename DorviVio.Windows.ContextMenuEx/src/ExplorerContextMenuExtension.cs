/*
 * Adds Explorer context-menu commands for all files and folders that forward each action to a
 * running desktop sync window. The menu appears only when that window, found by its exact caption,
 * exists. CreateMenu reloads the configuration under Configuration.oldLock and looks at the first
 * selected path. Items below the local cache folder get share, versions, check-out and conflict
 * commands. Folders elsewhere get add-to-sync or add-to-backup entries per site. Each click
 * handler sends a window message with the selected path(s), a prefixed command string or
 * serialized XML. Static fields keep the icon, cache path, storage list and special folder paths
 * for all instances.
 */
namespace DorviVio.Windows.ContextMenuEx
{
    using GalsaRio.Common;
    using GalsaRio.Common.Config;
    using GalsaRio.Common.Helpers.DeviceId;
    using GalsaRio.Common.Utils;
    using DorviVio.Windows.Common;
    using DorviVio.Windows.Common.Config;
    using DorviVio.Windows.ContextMenuEx.Model;
    using SharpShell.Attributes;
    using Syroot.Windows.IO;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    [ComVisible(true)]
    [COMServerAssociation(AssociationType.AllFilesAndFolders)]
    [Guid("9E65E0AA-8499-4C8E-B308-6FF315CCA603")]
    public class ExplorerContextMenuExtension : SharpShell.SharpContextMenu.SharpContextMenu
    {
        #region CONSTANTS

        /// <summary>
        /// Set once by LoadCacheFolderPath and kept while non-empty; GetSiteName, IsFolderAStorage
        /// and GetRelativePath all read it, so it must be loaded before they run.
        /// </summary>
        private static string _esCacheFolderPath = null;
        /// <summary>
        /// Storage list used by GetPolicySettingsForPath; CreateMenu replaces it each time a menu
        /// is built, not only on first load.
        /// </summary>
        private static List<StorageSettings> _esDrives = null;

        private static Bitmap _esIcon = null;

        /// <summary>
        /// Resolved paths of shell known folders that must never be offered as sync or backup
        /// sources.
        /// </summary>
        private static List<string> _specialFolders = new List<string>();

        private static KnownFolderType[] _specialFolderTypes = new KnownFolderType[] { KnownFolderType.Desktop,
            KnownFolderType.AccountPictures, KnownFolderType.AddNewPrograms, KnownFolderType.ApplicationShortcuts, KnownFolderType.CDBurning, KnownFolderType.CommonOEMLinks, KnownFolderType.CommonPrograms,
            KnownFolderType.CommonStartMenu, KnownFolderType.CommonStartup, KnownFolderType.CommonTemplates, KnownFolderType.Profile, KnownFolderType.PublicFavorites, KnownFolderType.RecycleBinFolder
        };
        #endregion CONSTANTS

        #region CONSTRUCTORS

        public ExplorerContextMenuExtension()
        {
            // The icon is static, so only the first instance loads and processes it.
            if (_esIcon == null)
            {
                _esIcon = new Bitmap(Properties.Resources.IconDorviVio);
                // Make the map's upper-left pixel transparent.
                _esIcon.MakeTransparent(_esIcon.GetPixel(0, 0));
            }

            // Assigned only if no other code has set the global helper yet, so an existing helper
            // is kept.
            if (GalsaRio.Common.Constants.DeviceIdHelper == null)
            {
                GalsaRio.Common.Constants.DeviceIdHelper = new DeviceIdHelper(false, false);
            }

            FillSpecFolders();
        }

        private void FillSpecFolders()
        {
            // Filled only while empty. A known folder that cannot be resolved throws and is
            // skipped, so the list can be shorter than _specialFolderTypes; if every lookup fails,
            // the next instance tries again.
            if (_specialFolders.Count == 0)
            {
                foreach (var knownFolderType in _specialFolderTypes)
                {
                    try
                    {
                        var kFolder = new KnownFolder(knownFolderType);
                        _specialFolders.Add(kFolder.Path);
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void LoadCacheFolderPath()
        {
            // Settings are reloaded under the shared lock so the cache path and storage list come
            // from the same reload.
            if (string.IsNullOrEmpty(_esCacheFolderPath))
            {
                lock (Configuration.oldLock)
                {
                    SettingsBase<Configuration>.Reload();
                    Configuration config = SettingsBase<Configuration>.Instance;
                    _esCacheFolderPath = DorviVio.Windows.Common.Constants.GetDorviVioFolderForHome(config.UserSettings.HomeFolder);
                    _esDrives = new List<StorageSettings>(config.Storages);
                }
            }
        }

        private DrivePolicySettings GetPolicySettingsForPath(string relPath)
        {
            // The first non-empty path segment is the storage name, e.g. "Team\Docs\a.txt" gives
            // "Team"; relPath must contain at least one non-separator segment.
            var driveName = relPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)[0];
            // Case-insensitive match; yields null when no storage list is loaded or no name
            // matches, and callers treat null policy as sharing disabled.
            var drive = _esDrives?.Find(s => s.Name.Equals(driveName, StringComparison.CurrentCultureIgnoreCase));
            return drive?.PolicySettings;
        }

        #endregion CONSTRUCTORS

        #region OVERRIDES

        /// <summary>
        /// Returns false when the sync window is absent, so no items appear while that application
        /// is not running.
        /// </summary>
        protected override bool CanShowMenu()
        {
            return GetMainWindow() != IntPtr.Zero;
        }

        protected override ContextMenuStrip CreateMenu()
        {
            ContextMenuStrip contextMenu = new ContextMenuStrip();

            // An empty selection yields an empty strip before any configuration is read.
            string[] _displayedItems = Enumerable.ToArray(SelectedItemPaths);
            if (_displayedItems.Length == 0)
            {
                return contextMenu;
            }

            // Must come before GetSiteName and IsFolderAStorage below, which depend on
            // _esCacheFolderPath.
            LoadCacheFolderPath();
            IntPtr hwndDorviVio = GetMainWindow();

            List<StorageSettings> FullAccessSites = new List<StorageSettings>();
            // The storage list is re-read on every menu build so newly added or removed sites show
            // up; it also refreshes _esDrives for policy lookups.
            lock (Configuration.oldLock)
            {
                SettingsBase<Configuration>.Reload();
                FullAccessSites = new List<StorageSettings>(SettingsBase<Configuration>.Instance.Storages);
                _esDrives = FullAccessSites;
            }

            // Only the first selected item decides which menu is built; the rest affect only
            // selection-count checks and the share payload.
            string targetFile0 = _displayedItems[0];

            FileAttributes attr = System.IO.File.GetAttributes(targetFile0);

            string targetFile0SiteName = GetSiteName(targetFile0);

            // Branch for items below the cache folder that are not a storage root. With cache
            // "C:\U\Cache", "C:\U\Cache\Team\a.txt" enters here, while "C:\U\Cache\Team" is a
            // storage root and goes to the next branch.
            if (targetFile0.StartsWith(_esCacheFolderPath + "\\", StringComparison.CurrentCultureIgnoreCase) == true && !IsFolderAStorage(targetFile0))
            {
                // The conflict status is asked for only on a single selection; short-circuiting
                // skips the message for multi-select.
                bool conflicted = _displayedItems.Length == 1 && WinApiProvider.SendMessageBool(hwndDorviVio, (uint)WindowMessages.CMD_FILE_STATUS_CONFLICTED, 0, targetFile0);
                // Files always qualify; folders qualify only when the sync window reports them as
                // conflicted.
                if ((attr & FileAttributes.Directory) == 0 || conflicted)
                {
                    var selectedSiteInfo = FullAccessSites.Find(site => site.Name.Equals(targetFile0SiteName, StringComparison.CurrentCultureIgnoreCase));
                    if (selectedSiteInfo != null)
                    {
                        // Strips the cache path and its separator, e.g. "C:\U\Cache\Team\a.txt"
                        // becomes "Team\a.txt".
                        var relPath = targetFile0.Substring(_esCacheFolderPath.Length + 1);
                        var polSettings = GetPolicySettingsForPath(relPath);
                        // Sharing needs a site without alternate authentication and a drive policy
                        // allowing internal or external sharing; a missing policy counts as no
                        // sharing.
                        bool shareItem = (!selectedSiteInfo.UseAlterAuth) && (polSettings?.InternalSharing == true || (polSettings?.ExternalSharing??false));
                        // Versions are offered only for a single file on a site that supports
                        // versioning.
                        bool versioning = ((attr & FileAttributes.Directory) == 0 && _displayedItems.Length == 1 && selectedSiteInfo.VersioningSupported == true);

                        if (shareItem || versioning || conflicted)
                        {
                            var availableMenu = new ToolStripMenuItem("MELNOLIX Share", _esIcon);

                            if (shareItem)
                            {
                                availableMenu.DropDownItems.Add(new ToolStripMenuItem("Share", null, ShareItem_Click));
                            }

                            if (versioning)
                            {
                                availableMenu.DropDownItems.Add(new ToolStripMenuItem("Versions", null, Versions_Click));

                                if (selectedSiteInfo.CheckOutSupported)
                                {
                                    // The reply selects the entries per the inline comments: 0
                                    // offers check-out, 1 check-in and discard, 3 and 4 a disabled
                                    // progress line, and 2 or any other value adds nothing.
                                    int checkoutFlag = (int)WinApiProvider.SendMessageIntPtr(hwndDorviVio, (uint)WindowMessages.CMD_FILE_CHECKOUT_FLAG, 0, targetFile0);
                                    if (checkoutFlag == 0) // Check Out
                                    {
                                        availableMenu.DropDownItems.Add(new ToolStripMenuItem("Check Out", null, CheckOut_Click));
                                    }
                                    else if (checkoutFlag == 1) // Check In / Rollback
                                    {
                                        availableMenu.DropDownItems.Add(new ToolStripMenuItem("Check In", null, CheckIn_Click));
                                        availableMenu.DropDownItems.Add(new ToolStripMenuItem("Discard Check Out", null, DiscardCheckOut_Click));
                                    }
                                    else if (checkoutFlag == 2) // Error
                                    {
                                        ;
                                    }
                                    else if (checkoutFlag == 3) // In Progress - Check Out
                                    {
                                        availableMenu.DropDownItems.Add(new ToolStripMenuItem("Checking out...") { Enabled = false });
                                    }
                                    else if (checkoutFlag == 4) // In Progress - Rollback
                                    {
                                        availableMenu.DropDownItems.Add(new ToolStripMenuItem("Discarding...") { Enabled = false });
                                    }
                                }
                            }

                            if (conflicted)
                            {
                                var conflictMenu = new ToolStripMenuItem("Conflict");
                                availableMenu.DropDownItems.Add(conflictMenu);

                                conflictMenu.DropDownItems.Add(new ToolStripMenuItem("Keep Local", null, Conflict_KeepLocal_Click));
                                conflictMenu.DropDownItems.Add(new ToolStripMenuItem("Keep Server", null, Conflict_KeepServer_Click));
                                conflictMenu.DropDownItems.Add(new ToolStripMenuItem("Keep Both", null, Conflict_KeepBoth_Click));
                            }

                            if (availableMenu.DropDownItems.Count > 0)
                            {
                                contextMenu.Items.Add(availableMenu);
                            }
                        }
                    }
                }

                // Reparse-point items in the cache get a removal entry; its Tag carries the item's
                // name, which AddRemoveSync sends as Extra.
                if ((attr & FileAttributes.ReparsePoint) != 0)
                {
                    contextMenu.Items.Add(new ToolStripMenuItem("Remove this Folder from Sync", _esIcon, RemoveFolderFromSync_Click)
                    {
                        Tag = Path.GetFileName(targetFile0)
                    });
                }
            }
            else if ((attr & FileAttributes.Directory) != 0 || targetFile0.EndsWith(".lnk", StringComparison.CurrentCultureIgnoreCase))
            {
                // Only ordinary folders qualify here: not a storage root, not the cache folder
                // itself (trailing separators ignored) and not an exact case-insensitive match of
                // a special folder.
                if ((attr & FileAttributes.Directory) != 0
                    && IsFolderAStorage(targetFile0) == false
                    && !targetFile0.TrimEnd(new char[] { '\\' }).Equals(_esCacheFolderPath.TrimEnd(new char[] { '\\' }), StringComparison.CurrentCultureIgnoreCase)
                    && !_specialFolders.Any(f => (targetFile0.Equals(f, StringComparison.InvariantCultureIgnoreCase))))
                {
                    // Sync targets are non-backup sites with access other than Reader,
                    // NotApplicable or NoAccess whose policy enables desktop sync; PolicySettings
                    // is read without a null check here.
                    List<StorageSettings> syncableSites = FullAccessSites.Where(s => s.Access != Common.Provision.StorageAccess.Reader && s.Access != Common.Provision.StorageAccess.NotApplicable && !(s.Access == Common.Provision.StorageAccess.NoAccess))
                                .Where(s => !s.IsUserBackup).Where(s => s.PolicySettings.DesktopSync).ToList();
                    if (syncableSites.Count > 0)
                    {
                        BuildSendToDorviVioMenu(syncableSites, contextMenu.Items, "Add Folder to MELNOLIX Share Sync", AddFolderToSync_Click);
                    }

                    // Backup sites get their own entry, separate from the sync entry.
                    List<StorageSettings> backupSites = FullAccessSites.FindAll(s => s.IsUserBackup == true);
                    if (backupSites.Count > 0)
                    {
                        BuildSendToDorviVioMenu(backupSites, contextMenu.Items, "Add Folder to MELNOLIX Share Backup", AddFolderToBackup_Click);
                    }
                }
            }

            return contextMenu;
        }

        private void BuildSendToDorviVioMenu(List<StorageSettings> spSites, ToolStripItemCollection parentMenu, string caption, EventHandler clickHandler)
        {
            if (spSites.Count > 0)
            {
                // Several sites produce a parent item with a grouped submenu; a single site
                // produces one clickable item tagged with its name.
                if (spSites.Count > 1)
                {
                    ToolStripMenuItem parentMI = new ToolStripMenuItem(caption, _esIcon);
                    parentMenu.Add(parentMI);
                    AddDrivesToSubMenu(spSites, parentMI.DropDownItems, clickHandler);
                }
                else if (spSites.Count == 1)
                {
                    parentMenu.Add(new ToolStripMenuItem(caption, _esIcon, clickHandler)
                    {
                        Tag = spSites[0].Name
                    });
                }
            }
        }

        private void AddDrivesToSubMenu(List<StorageSettings> spSites, ToolStripItemCollection parent, EventHandler clickHandler)
        {
            // Sites are grouped as personal first (0), then non-shared (1), then shared (2), and
            // sorted by that key below.
            var siteGroups = spSites.GroupBy(s => s.IsUserPersonal ? 0 : !s.IsShared ? 1 : s.IsShared ? 2 : 3);

            int prevGroupCount = 0, prevGroupIdx = -1;
            foreach (var grp in siteGroups.OrderBy(g => g.Key))
            {
                int curGroupCount = grp.Count();
                // prevGroupIdx is -1 only before the first group, so separators fall between
                // groups and never before the first.
                if (prevGroupCount > 0 && prevGroupIdx != -1 && curGroupCount > 0)
                {
                    parent.Add(new ToolStripSeparator());
                }

                // Within a group sites are sorted by name; both the caption and the Tag are the
                // site name, which the click handler reads back.
                grp.OrderBy(s => s.Name).ToList().ForEach(s => AddMenuItem(parent, s.Name, s.Name, clickHandler));
                prevGroupCount = curGroupCount;
                prevGroupIdx = parent.Count;
            }
        }

        private void AddMenuItem(ToolStripItemCollection shellMenu, string caption, string siteName, EventHandler clickHandler)
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem(caption, null, clickHandler)
            {
                Tag = siteName
            };
            shellMenu.Add(menuItem);
        }

        private IntPtr GetMainWindow()
        {
            // Finds the window by exact caption with no class filter; IntPtr.Zero means the sync
            // application is not running.
            return WinApiProvider.FindWindow(null, "@@MELNOLIX ShareSyncWin@@");
        }

        private bool IsFolderAStorage(string path)
        {
            // A path no longer than the cache path plus one separator cannot name a storage
            // folder.
            if(path.Length <= _esCacheFolderPath.Length + 1)
            {
                return false;
            }
            // For a storage root the remainder is a single segment such as "team"; deeper items
            // contain a separator and return false below.
            var subPath = path.Substring(_esCacheFolderPath.Length + 1).ToLower();
            var siteName = GetSiteName(path);
            var storage = SettingsBase<Configuration>.Instance.GetSiteByName(siteName);
            // True only for a direct child of the cache folder whose name matches a configured
            // site.
            return (!subPath.Contains("\\")) && storage != null;
        }

        public static string GetSiteName(string FilePath)
        {
            // Unlike the case-insensitive check in CreateMenu, this prefix test uses the default
            // culture-sensitive, case-sensitive comparison; non-matching paths yield "".
            if (FilePath.Length > _esCacheFolderPath.Length && FilePath.StartsWith(_esCacheFolderPath + "\\"))
            {
                string[] CachePathArr = _esCacheFolderPath.Split("\\".ToCharArray());
                string[] pathArr = FilePath.Split("\\".ToCharArray());

                // The index equals the cache path's segment count, so it picks the segment right
                // after it: "C:\U\Cache" has 3 segments, and "C:\U\Cache\Team\a.txt" gives
                // pathArr[3] = "Team".
                return pathArr[CachePathArr.Length];
            }
            return "";
        }

        protected string GetRelativePath(string FilePath)
        {
            string[] StoragePath = _esCacheFolderPath.Split("\\".ToCharArray());
            string[] FullPath = FilePath.Split("\\".ToCharArray());
            string relPath = string.Empty;

            // Skips the cache segments plus the site segment and drops the last segment: for
            // "C:\U\Cache\Team\Docs\a.txt", i runs from 4 to 4, giving "Docs\".
            for (int i = StoragePath.Length + 1; i < FullPath.Length - 1; i++)
            {
                relPath = relPath + FullPath[i] + "\\";
            }

            return relPath;
        }

        #endregion OVERRIDES

        #region EVENTS

        private void AddFolderToBackup_Click(object sender, EventArgs e)
        {
            // Sends only the first selected path as plain text; the site name stored in the menu
            // item's Tag is not included.
            WinApiProvider.SendMessageBool(GetMainWindow(), (int)WindowMessages.CMD_SETTINGS_BACKUP_ADD_FOLDER, 0, base.SelectedItemPaths.ElementAt(0));
        }

        private void AddFolderToSync_Click(object sender, EventArgs e)
        {
            // The menu item's Tag holds the chosen site name, which AddRemoveSync forwards.
            AddRemoveSync((int)WindowMessages.CMD_SETTINGS_SYNC_ADD_FOLDER, sender as ToolStripMenuItem);
        }

        private void RemoveFolderFromSync_Click(object sender, EventArgs e)
        {
            AddRemoveSync((int)WindowMessages.CMD_FILE_DELETE_FOLDER_SYNC, sender as ToolStripMenuItem);
        }

        private void Conflict_KeepBoth_Click(object sender, EventArgs e)
        {
            // All three conflict commands share one message; the action is chosen by the prefix
            // before ';', followed by the first selected path.
            WinApiProvider.SendMessageBool(GetMainWindow(), (int)WindowMessages.CMD_FILE_STATUS_SET_REPLACEMENT, 0, $"conflict_keepboth;{base.SelectedItemPaths.ElementAt(0)}");
        }

        private void Conflict_KeepServer_Click(object sender, EventArgs e)
        {
            WinApiProvider.SendMessageBool(GetMainWindow(), (int)WindowMessages.CMD_FILE_STATUS_SET_REPLACEMENT, 0, $"conflict_keepserver;{base.SelectedItemPaths.ElementAt(0)}");
        }

        private void Conflict_KeepLocal_Click(object sender, EventArgs e)
        {
            WinApiProvider.SendMessageBool(GetMainWindow(), (int)WindowMessages.CMD_FILE_STATUS_SET_REPLACEMENT, 0, $"conflict_keeplocal;{base.SelectedItemPaths.ElementAt(0)}");
        }

        private void DiscardCheckOut_Click(object sender, EventArgs e)
        {
            WinApiProvider.SendMessageBool(GetMainWindow(), (int)WindowMessages.CMD_FILE_ROLLBACK, 0, base.SelectedItemPaths.ElementAt(0));
        }

        private void CheckIn_Click(object sender, EventArgs e)
        {
            WinApiProvider.SendMessageBool(GetMainWindow(), (int)WindowMessages.CMD_FILE_CHECKIN, 0, base.SelectedItemPaths.ElementAt(0));
        }

        private void CheckOut_Click(object sender, EventArgs e)
        {
            WinApiProvider.SendMessageBool(GetMainWindow(), (int)WindowMessages.CMD_FILE_CHECKOUT, 0, base.SelectedItemPaths.ElementAt(0));
        }

        private void Versions_Click(object sender, EventArgs e)
        {
            WinApiProvider.SendMessageBool(GetMainWindow(), (int)WindowMessages.CMD_FILE_VERSIONS, 0, base.SelectedItemPaths.ElementAt(0));
        }

        private void ShareItem_Click(object sender, EventArgs e)
        {
            // The only command that sends the whole selection, joined with ';'.
            WinApiProvider.SendMessageBool(GetMainWindow(), (int)WindowMessages.CMD_FILE_SHAREE, 0, string.Join(";", base.SelectedItemPaths));
        }

        private void AddRemoveSync(int cmd, ToolStripMenuItem menuItem)
        {
            string[] _displayedItems = Enumerable.ToArray(SelectedItemPaths);
            string path = _displayedItems[0];

            // Every item routed here has its Tag set, either a site name or the removed folder's
            // name, and it travels in Extra alongside all selected paths.
            string tag = menuItem.Tag.ToString();
            var data = new ExplorerDataItem() { Extra = tag, Files = SelectedItemPaths.ToList() };
            // The XML text is sent as the message's string parameter to the sync window.
            string ser = XmlUtil.SerializeToXml(data, true);
            IntPtr result = WinApiProvider.SendMessageIntPtr(GetMainWindow(), (uint)cmd, 0, ser);
            bool addFile = cmd == (int)WindowMessages.CMD_SETTINGS_SYNC_ADD_FILES;
            bool addFold = cmd == (int)WindowMessages.CMD_SETTINGS_SYNC_ADD_FOLDER;
            // A zero reply is treated as success and shows a confirmation for add commands only;
            // removals stay silent, a reply of 2 shows a generic error, and other values show
            // nothing.
            if (result == IntPtr.Zero)
            {
                if (addFile)
                {
                    if (_displayedItems.Length == 1)
                        MessageBox.Show(LocaleStrings.SingleFileAddedToSync + " " + tag, Path.GetFileName(path));
                    else
                        MessageBoxEs.Show(LocaleStrings.MultipleFilesAddedToSync + " " + tag + "\n - " + string.Join("\n - ", _displayedItems));
                }
                else if (addFold)
                {
                    if (_displayedItems.Length == 1)
                        MessageBox.Show(LocaleStrings.FolderAddedToSync + " " + tag + "\n - " + path, Path.GetFileName(path));
                    else
                        MessageBoxEs.Show(LocaleStrings.FolderAddedToSync + " " + tag + "\n - " + string.Join("\n - ", _displayedItems));
                }
            }
            else if (result == (IntPtr)2)
            {
                MessageBox.Show(Common.LocaleStrings.Instance.CommonError, Path.GetFileName(path));
            }
        }


        #endregion EVENTS
    }
}
