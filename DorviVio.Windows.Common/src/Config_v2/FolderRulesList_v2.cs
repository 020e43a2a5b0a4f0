/*
 * Keeps per-site sync rules in one in-memory SiteFoldersList_v2, loaded lazily from
 * SiteFolders.xml under the config path. Each SiteRules entry, matched by site name, holds
 * SiteItems (known paths with a folder flag) and SyncItems (a syncAll or syncNone rule per path).
 * FolderRulesMethods changes these lists under the shared oLock, matching paths ignoring case and
 * treating path plus the site's separator as a descendant; most of its methods then save, and on
 * change they post message 1045 to a window titled with the site name. Save writes a .temp file
 * and rotates it in, keeping the old file as .bak, and loading recovers from those copies.
 */
using DorviVio.Windows.Common.Cache;
using DorviVio.Windows.Common.Data;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Config_v2
{
    public class FolderRulesMethods
    {
        /// <summary>
        /// Created on first read of Instance; it holds no state, and its methods all work on
        /// SiteFoldersList_v2.Instance.
        /// </summary>
        private static FolderRulesMethods mInstance = null;
        public static FolderRulesMethods Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new FolderRulesMethods();
                }
                return mInstance;
            }
        }

        public SiteRules CreateSiteItems(DorviVio.Windows.Common.Config.StorageSettings spSite, List<SiteItem> files)
        {
            return CreateSiteItems(spSite, files, false);
        }

        /// <summary>
        /// Merges files into the site's SiteItems, and creates the SiteRules entry (AutoSync on,
        /// not yet synced) when no entry has the site's name. Paths that are null or empty, or that
        /// equal an existing entry ignoring case, are skipped; the check also sees items added
        /// earlier in this loop, so duplicates inside files are dropped as well. Example: the site
        /// holds "Docs" and files are "docs", "Docs/a" and "" → only "Docs/a" is added, cnt is 1.
        /// The list is saved even when nothing was added, and the returned object is the live entry
        /// in the shared list.
        /// </summary>
        public SiteRules CreateSiteItems(DorviVio.Windows.Common.Config.StorageSettings spSite, List<SiteItem> files, bool skipNotify)
        {
            lock (SiteFoldersList_v2.oLock)
            {
                SiteRules site = SiteFoldersList_v2.Instance.Sites.Find(s => s.Name == spSite.Name);
                if (site == null)
                {
                    site = new SiteRules();
                    site.Name = spSite.Name;
                    site.AutoSync = true;
                    site.SiteWasSyncedOnce = false;
                    SiteFoldersList_v2.Instance.Sites.Add(site);
                }
                int cnt = 0;
                foreach (SiteItem fi in files)
                {
                    if (!string.IsNullOrEmpty(fi.Path) && !site.SiteItems.Exists(si => si.Path.Equals(fi.Path, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        cnt++;
                        site.SiteItems.Add(fi);
                    }
                }

                if (cnt > 0 && !skipNotify)
                {
                    // The window is looked up by its exact title; when none is found the handle is
                    // zero and nothing is posted. Here the message is sent while oLock is still
                    // held.
                    IntPtr ownerHandle = WinApiProvider.FindWindow(null, "Choose items to sync - " + site.Name);
                    if (ownerHandle != System.IntPtr.Zero)
                    {
                        WinApiProvider.PostMessage(ownerHandle, 1045u, 0, 0);
                    }
                }
                SiteFoldersList_v2.Instance.Save();
                return site;
            }
        }

        public SiteRules CreateSiteItems(DorviVio.Windows.Common.Config.StorageSettings site, List<ESFileInfo> listOfFilesLong)
        {
            return CreateSiteItems(site, listOfFilesLong, false);
        }

        /// <summary>
        /// Converts each entry to a SiteItem from ServerPath and IsFolder, then merges through the
        /// SiteItem overload. A null list is logged and an empty list is passed on, which still
        /// creates the site entry if missing and saves.
        /// </summary>
        public SiteRules CreateSiteItems(DorviVio.Windows.Common.Config.StorageSettings site, List<ESFileInfo> listOfFilesLong, bool skipNotify)
        {
            List<SiteItem> res = new List<SiteItem>();

            if (listOfFilesLong != null)
            {
                foreach (ESFileInfo fi in listOfFilesLong)
                {
                    res.Add(new SiteItem() { Path = fi.ServerPath, IsFolder = fi.IsFolder });
                }
            }
            else
            {
                this.LogE("Create site rules (list of EsFileInfo) listOfFilesLong is empty");
            }
            return CreateSiteItems(site, res, skipNotify);
        }

        /// <summary>
        /// Adds or updates the rule for itemUrl, matched ignoring case, and returns true when sync
        /// is needed: a new rule was added or an existing rule's value changed. Example: the path
        /// has syncNone and rule is syncAll → true; the same value again → false. An unknown site
        /// returns false. The change is made in memory only and reaches disk with the next Save.
        /// </summary>
        public bool CreateItemRule(string itemUrl, FolderRules rule, DorviVio.Windows.Common.Config.StorageSettings siteForRule)
        {
            bool doSync = false;
            lock (SiteFoldersList_v2.oLock)
            {
                SiteRules SITE = null;
                SITE = SiteFoldersList_v2.Instance.Sites.Find(s => s.Name == siteForRule.Name);
                if (SITE != null)
                {
                    SyncItem SI = SITE.SyncItems.Find(i => i.ItemUrl.Equals(itemUrl, StringComparison.CurrentCultureIgnoreCase));
                    if (SI == null)
                    {
                        this.LogI(string.Format("CreateFolderRule. Creating rule for path: {0}, rule value: {1}", itemUrl, rule == FolderRules.syncAll ? "SyncAll" : "SyncNone"));
                        SITE.SyncItems.Add(new SyncItem() { ItemUrl = itemUrl, FolderRule = rule });
                        doSync = true;
                    }
                    else
                    {
                        this.LogI(string.Format("CreateFolderRule. Changing rule for path: {0}, rule value: {1}", itemUrl, rule == FolderRules.syncAll ? "SyncAll" : "SyncNone"));
                        doSync = !(SI.FolderRule == rule);
                        SI.FolderRule = rule;
                    }
                }
            }
            return doSync;
        }

        public void DeleteItemRule(DorviVio.Windows.Common.Config.StorageSettings site, string path)
        {
            DeleteItemRule(site, path, false);
        }

        /// <summary>
        /// Removes path and everything below it from both SiteItems and SyncItems. Example with
        /// separator "/" and path "A/B": "A/B" and "a/b/c" are removed, but "A/BC" is kept because
        /// a descendant must start with path plus the separator. The file is saved even when the
        /// site is unknown, and the window is notified after the lock is released.
        /// </summary>
        public void DeleteItemRule(DorviVio.Windows.Common.Config.StorageSettings site, string path, bool skipNotify)
        {
            int cnt = 0;
            SiteRules ss = null;
            lock (SiteFoldersList_v2.oLock)
            {
                ss = SiteFoldersList_v2.Instance.Sites.Find(s => s.Name == site.Name);
                if (ss != null)
                {
                    cnt += ss.SiteItems
                        .RemoveAll(i => i.Path.Equals(path, StringComparison.CurrentCultureIgnoreCase));
                    cnt += ss.SiteItems
                        .RemoveAll(i => i.Path.StartsWith(path + site.PathSeparator, StringComparison.CurrentCultureIgnoreCase));

                    cnt += ss.SyncItems.RemoveAll(i => i.ItemUrl.Equals(path, StringComparison.CurrentCultureIgnoreCase));
                    cnt += ss.SyncItems.RemoveAll(i => i.ItemUrl.StartsWith(path + site.PathSeparator, StringComparison.CurrentCultureIgnoreCase));
                }
                SiteFoldersList_v2.Instance.Save();
            }

            if (cnt > 0 && !skipNotify)
            {
                IntPtr ownerHandle = WinApiProvider.FindWindow(null, "Choose items to sync - " + site.Name);
                if (ownerHandle != System.IntPtr.Zero)
                {
                    WinApiProvider.PostMessage(ownerHandle, 1045u, 0, 0);
                }
            }
        }

        /// <summary>
        /// Any existing entries at the target path are removed first so the renamed entries do not
        /// end up as duplicates, unless the target differs from the old path only in letter case.
        /// oLock is a Monitor lock and can be taken again by the same thread,
        /// so the nested delete does not deadlock. That nested call saves and may notify as well.
        /// </summary>
        public void RenameItemRule(DorviVio.Windows.Common.Config.StorageSettings site, string oldPath, string path, bool skipNotify)
        {
            int cnt = 0;
            SiteRules ss = null;
            lock (SiteFoldersList_v2.oLock)
            {
                ss = SiteFoldersList_v2.Instance.Sites.Find(s => s.Name == site.Name);
                if (ss != null)
                {
                    // A rename that changes only letter case must skip this delete: the delete
                    // matches ignoring case, so it would remove the very entries about to be
                    // renamed.
                    if (!oldPath.Equals(path, StringComparison.CurrentCultureIgnoreCase))
                    {
                        DeleteItemRule(site, path, skipNotify);
                    }

                    ss.SiteItems
                        .FindAll(i => i.Path.Equals(oldPath, StringComparison.CurrentCultureIgnoreCase))
                        .ForEach(i => { i.Path = path; cnt++; });
                    // Descendants keep their tail after the old prefix in its original case.
                    // Example: oldPath "A/B", path "A/X" and item "a/b/c" → "A/X" + "/c" =
                    // "A/X/c". cnt counts renamed entries only; entries removed by the delete
                    // above are counted and notified by that call.
                    ss.SiteItems
                        .FindAll(i => i.Path.StartsWith(oldPath + site.PathSeparator, StringComparison.CurrentCultureIgnoreCase))
                        .ForEach(i => { i.Path = path + i.Path.Substring(oldPath.Length); cnt++; });

                    ss.SyncItems
                        .FindAll(i => i.ItemUrl.Equals(oldPath, StringComparison.CurrentCultureIgnoreCase))
                        .ForEach(i => { i.ItemUrl = path; cnt++; });
                    ss.SyncItems
                        .FindAll(i => i.ItemUrl.StartsWith(oldPath + site.PathSeparator, StringComparison.CurrentCultureIgnoreCase))
                        .ForEach(i => { i.ItemUrl = path + i.ItemUrl.Substring(oldPath.Length); cnt++; });
                }
                SiteFoldersList_v2.Instance.Save();
            }

            if (cnt > 0 && !skipNotify)
            {
                IntPtr ownerHandle = WinApiProvider.FindWindow(null, "Choose items to sync - " + site.Name);
                if (ownerHandle != System.IntPtr.Zero)
                {
                    WinApiProvider.PostMessage(ownerHandle, 1045u, 0, 0);
                }
            }
        }

        /// <summary>
        /// Empties both lists and clears SiteWasSyncedOnce, but keeps the SiteRules entry with its
        /// name and AutoSync value. It saves only when the site was found and posts no window
        /// message.
        /// </summary>
        public void RemoveAllRulesForSite(DorviVio.Windows.Common.Config.StorageSettings site)
        {
            lock (SiteFoldersList_v2.oLock)
            {
                SiteRules ss = SiteFoldersList_v2.Instance.Sites.Find(s => s.Name == site.Name);
                if (ss != null)
                {
                    ss.SiteItems.Clear();
                    ss.SyncItems.Clear();
                    ss.SiteWasSyncedOnce = false;
                    SiteFoldersList_v2.Instance.Save();
                }
            }
            return;
        }
    }

    [XmlRoot("SiteFoldersList")]
    public class SiteFoldersList_v2
    {
        public static readonly string ConfigPath = GalsaRio.Common.Constants.ConfigPath;
        public static readonly string FileName = "SiteFolders.xml";
        /// <summary>
        /// Guards changes to Sites and the file rotation in Save; Monitor locks let the same thread
        /// take it again, as happens when FolderRulesMethods calls Save while already holding it.
        /// </summary>
        public static readonly object oLock = new object();
        private static SiteFoldersList_v2 mInstanсe = null;

        List<SiteRules> fSites = new List<SiteRules>();
        public List<SiteRules> Sites
        {
            get => fSites;
            set => fSites = value;
        }

        public static SiteFoldersList_v2 Instance
        {
            get
            {
                return getInstance(ConfigPath);
            }
        }

        /// <summary>
        /// configDir is used only when no instance is loaded yet; later calls return the cached
        /// instance whatever directory they pass. A missing or unreadable file yields an empty list
        /// rather than null.
        /// </summary>
        public static SiteFoldersList_v2 getInstance(string configDir)
        {
            string FullName = Path.Combine(configDir, FileName);

            if (mInstanсe == null)
            {
                LoadFromFile(FullName);
            }
            return mInstanсe;
        }

        public static bool IsFileExists()
        {
            string FullName = Path.Combine(ConfigPath, FileName);
            return (File.Exists(FullName));
        }

        /// <summary>
        /// Before deleting, a pending .temp copy is moved into place. The main file is then
        /// deleted, and any .bak is left behind.
        /// </summary>
        public static void Delete()
        {
            string FullName = Path.Combine(ConfigPath, FileName);
            if (File.Exists(FullName))
            {
                if (File.Exists(FullName + ".temp"))
                {
                    SaveSuccess(FullName);
                }
                WinApiProvider.DeleteFile(FullName);
            }
        }

        /// <summary>
        /// Replaces the cached instance with a fresh load; SiteRules objects taken from the earlier
        /// instance are no longer in the one returned by Instance.
        /// </summary>
        public static void Reload()
        {
            string FullName = Path.Combine(ConfigPath, FileName);
            LoadFromFile(FullName);
        }


        public static void Reload(string configDir)
        {
            string FullName = Path.Combine(configDir, FileName);
            LoadFromFile(FullName);
        }

        /// <summary>
        /// Read order is .temp first, since it holds the newest complete write; then .bak when the
        /// main file is missing; then the main file; then .bak again. If all fail, an empty list is
        /// used. On Reload the whole chain runs again and its result replaces the previous
        /// instance.
        /// </summary>
        private static void LoadFromFile(string FullName)
        {
            string bakName = FullName + ".bak";
            string tempName = FullName + ".temp";
            SiteFoldersList_v2 loaded = null;

            if (File.Exists(tempName))
            {
                loaded = TryToDeserialize(tempName);
            }

            // A .bak with no main file is the state left when a rotation stopped after moving the
            // main file to .bak but before moving .temp into place, so .bak is the newest good
            // copy when .temp could not be read.
            if (loaded == null && !File.Exists(FullName) && File.Exists(bakName))
            {
                loaded = TryToDeserialize(bakName);
            }

            if (loaded == null && File.Exists(FullName))
            {
                loaded = TryToDeserialize(FullName);
            }

            if (loaded == null && File.Exists(bakName))
            {
                loaded = TryToDeserialize(bakName);
            }

            if (loaded == null)
            {
                loaded = new SiteFoldersList_v2();
            }
            mInstanсe = loaded;
        }

        /// <summary>
        /// A parsed .temp or .bak is promoted to the main file through SaveSuccess; if that move
        /// throws, the result is dropped so LoadFromFile tries the next candidate. A parsed main
        /// file leaves the files as they are.
        /// </summary>
        private static SiteFoldersList_v2 TryToDeserialize(string FullName)
        {
            SiteFoldersList_v2 res = Deserialize(FullName);
            if (res != null)
            {
                try
                {
                    if (FullName.EndsWith(".temp") || FullName.EndsWith(".bak"))
                    {
                        SaveSuccess(FullName);
                    }
                }
                catch
                {
                    res = null;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns null on any failure, such as a missing or malformed file. DTDs are prohibited
        /// and no resolver is set, so the reader fetches no external resources.
        /// </summary>
        private static SiteFoldersList_v2 Deserialize(string FullName)
        {
            XmlTextReader xtr = null;
            SiteFoldersList_v2 res = null;
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(SiteFoldersList_v2));
                xtr = new XmlTextReader(FullName);
                xtr.DtdProcessing = DtdProcessing.Prohibit;
                xtr.XmlResolver = null;
                res = (SiteFoldersList_v2)xs.Deserialize(xtr);
            }
            catch
            {
            }
            finally
            {
                if (xtr != null)
                {
                    xtr.Close();
                }
            }
            return res;
        }

        public void Save()
        {
            Save(ConfigPath);
        }

        /// <summary>
        /// configDir is joined to FileName by plain concatenation, so it must end with a directory
        /// separator to name the same file that Path.Combine builds when loading. Every error is
        /// swallowed; a failure before SaveSuccess leaves the main file and .bak as they were.
        /// </summary>
        public void Save(string configDir)
        {
            lock (oLock)
            {
                string FullName = configDir + FileName;
                string bakName = FullName + ".bak";
                string tempName = FullName + ".temp";

                XmlTextWriter xtw = null;
                try
                {
                    if (!Directory.Exists(ConfigPath))
                    {
                        Directory.CreateDirectory(ConfigPath);
                    }

                    if (File.Exists(tempName))
                    {
                        File.Delete(tempName);
                    }

                    XmlSerializer xs = new XmlSerializer(typeof(SiteFoldersList_v2));
                    xtw = new XmlTextWriter(tempName, System.Text.Encoding.UTF8);
                    xtw.Formatting = Formatting.Indented;
                    xs.Serialize(xtw, this);
                    xtw.Flush();

                    // The writer is closed before SaveSuccess moves the .temp file, because an
                    // open handle would make the move fail; setting it to null keeps finally from
                    // closing it again.
                    xtw.Close();
                    xtw = null;

                    SaveSuccess(FullName);
                }
                catch { }
                finally
                {
                    try { if (xtw != null) xtw.Close(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Rotates files around the main name, which is FullName with a trailing .temp or .bak
        /// removed. For the main or .temp name it deletes .bak, moves main to .bak and moves .temp
        /// to main; from Save, SiteFolders.xml becomes SiteFolders.xml.bak and SiteFolders.xml.temp
        /// becomes SiteFolders.xml. For a .bak name the main file is deleted and .bak is moved into
        /// its place. Exceptions from the File calls pass to the caller.
        /// </summary>
        private static void SaveSuccess(string FullName)
        {
            bool isTempFile = FullName.EndsWith(".temp");
            bool isBakFile = FullName.EndsWith(".bak");

            string orginalName = (isTempFile || isBakFile) ? FullName.Substring(0, FullName.LastIndexOf('.')) : FullName;

            string bakName = orginalName + ".bak";
            string tempName = orginalName + ".temp";

            if (isBakFile)
            {
                if (File.Exists(orginalName))
                {
                    File.Delete(orginalName);
                }

                if (!File.Exists(orginalName))
                {
                    File.Move(bakName, orginalName);
                }
            }
            else
            {
                if (File.Exists(bakName))
                {
                    File.Delete(bakName);
                }

                if (File.Exists(orginalName))
                {
                    File.Move(orginalName, bakName);
                }

                File.Move(tempName, orginalName);
            }
        }
    }

    public class SiteItem
    {
        private string fPath = string.Empty;
        private bool fIsFolder;
        private bool fWasDeleted;

        public string Path
        {
            get => fPath;
            set => fPath = value;
        }

        public bool IsFolder
        {
            get => fIsFolder;
            set => fIsFolder = value;
        }

        public bool WasDeleted
        {
            get => fWasDeleted;
            set => fWasDeleted = value;
        }

        /// <summary>
        /// Not written to the file, so it is null after every load.
        /// </summary>
        [XmlIgnore]
        public SyncItem SyncItem { get; set; }

        public override string ToString()
        {
            return fPath;
        }
    }

    /// <summary>
    /// Compares Path with ordinal, case-sensitive equality, unlike the case-insensitive matching in
    /// FolderRulesMethods: "Docs" and "docs" are different here. A null Path throws.
    /// </summary>
    class SiteItemComparer : IEqualityComparer<SiteItem>
    {
        public bool Equals(SiteItem file1, SiteItem file2)
        {
            return file1.Path.Equals(file2.Path);
        }

        public int GetHashCode(SiteItem item)
        {
            return item.Path.GetHashCode();
        }
    }

    /// <summary>
    /// One site's entry, found by Name with an exact, case-sensitive comparison. A new entry starts
    /// with AutoSync on and SiteWasSyncedOnce off, and a loaded one keeps those values unless the
    /// file says otherwise.
    /// </summary>
    public class SiteRules
    {
        private string fName = string.Empty;
        private List<SyncItem> fSyncItems = new List<SyncItem>();
        private List<SiteItem> fSiteItems = new List<SiteItem>();
        private bool fSiteWasSyncedOnce = false;
        private bool fAutoSync = true;

        public string Name
        {
            get => fName;
            set => fName = value;
        }

        public List<SyncItem> SyncItems
        {
            get => fSyncItems;
            set => fSyncItems = value;
        }

        public List<SiteItem> SiteItems
        {
            get => fSiteItems;
            set => fSiteItems = value;
        }

        public bool SiteWasSyncedOnce
        {
            get => fSiteWasSyncedOnce;
            set => fSiteWasSyncedOnce = value;
        }

        public bool AutoSync
        {
            get => fAutoSync;
            set => fAutoSync = value;
        }
    }

    public class SyncItem
    {
        private string fItemUrl = string.Empty;
        /// <summary>
        /// New rules, and entries whose file lacks FolderRule, default to syncNone.
        /// </summary>
        private FolderRules fFolderRule = FolderRules.syncNone;

        public string ItemUrl
        {
            get => fItemUrl;
            set => fItemUrl = value;
        }
        public FolderRules FolderRule
        {
            get => fFolderRule;
            set => fFolderRule = value;
        }

        /// <summary>
        /// Prints the enum member name and then the URL, for example "syncAll - A/B".
        /// </summary>
        public override string ToString()
        {
            return FolderRule.ToString() + " - " + ItemUrl;
        }
    }
}
