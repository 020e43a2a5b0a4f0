using DorviVio.Windows.Common.Config_v0;
using DorviVio.Windows.Common.Config_v1;
using DorviVio.Windows.Common.Config_v3;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using GalsaRio.Common.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Config
{
    /// <summary>
    /// Singleton Configuration class.
    /// Handles settings load/save and upgrades.
    /// </summary>
    [SerializerSettings("Configuration.xml", IsEncrypted = true)]
    [SerializerEvents(AfterLoad = "CheckProcessUpgrade")]
    public class Configuration : SettingsBase<Configuration>
    {
        /// <summary>
        /// Used when requesting config version upgrade.
        /// </summary>
        public static readonly int CURRENT_VERSION = 3;
        /// <summary>
        /// DorviVio Location file.
        /// </summary>
        public static readonly string ESFolderLink = SettingsSerializer<Configuration>.ConfigPath + "DorviVio.location";

        /// <summary>
        /// Object used to enforce thread_safety.
        /// </summary>
        public static object oldLock = new object();
        /// <summary>
        /// True if configuration is broken and needs to be repaired.
        /// </summary>
        public static bool IsConfigBroken = false;

        /// <summary>
        /// Upgrades settings loaded from an older config version to the current one.
        /// </summary>
        /// <param name="instance"></param>
        public static void CheckProcessUpgrade(Configuration instance)
        {
            // The config counts as broken only when loading produced no instance while the file
            // exists. A missing file is not broken. Note that a null instance with no file gets
            // past this check and then throws on the next line.
            IsConfigBroken = instance == null && mSerializer.FileExists();
            if (!IsConfigBroken)
            {
                // The upgrade steps run one after another from the stored version up to the
                // current one. For example, version 0 runs all three steps, and version 2 runs
                // only the last.
                if (instance.Version < CURRENT_VERSION)
                {
                    if (instance.Version == 0)
                    {
                        SettingsSerializer<Configuration_v0> serializer_0 = new SettingsSerializer<Configuration_v0>();
                        Configuration_v0 config_v0 = serializer_0.Load();
                        // The v0 values go into the shared CommonSettings and SyncStateSettings,
                        // not into this instance. They are saved later by Save.
                        if (config_v0 != null && serializer_0.FileExists())
                        {
                            CommonSettings target_v0 = CommonSettings.Instance;
                            target_v0.Url = config_v0.DorviVio.Url;
                            target_v0.IsSSO = config_v0.DorviVio.IsUsingAD;
                            target_v0.SyncInterval = config_v0.DorviVio.SyncES;
                            target_v0.IsShowNotifications = config_v0.DorviVio.ShowNotifications;
                            target_v0.IsAutoProvision = config_v0.AutoProvision;
                            target_v0.HomeFolder = config_v0.DorviVio.HomeFolder;

                            SyncStateSettings target_sync_v0 = SyncStateSettings.Instance;
                            target_sync_v0.LastConfigRetrieval = config_v0.LastConfigRetrieval;
                        }
                    }

                    if (instance.Version <= 1)
                    {
                        SettingsSerializer<Configuration_v1> serializer_1 = new SettingsSerializer<Configuration_v1>();
                        Configuration_v1 old_instance_v1 = serializer_1.Load();

                        // Rebuilds the storage list from the v1 sites. Every site gets the same
                        // policy settings, taken from the v1 user settings.
                        if (old_instance_v1 != null && serializer_1.FileExists())
                        {
                            instance.UserSettings = old_instance_v1.DorviVio.ToUserSettings();
                            instance.Storages = new List<StorageSettings>();
                            var policySettings = old_instance_v1.DorviVio.ToDrivePolicySettings();
                            old_instance_v1.SpSites.ForEach(spSite =>
                            {
                                var settings = spSite.ToStorageSettings();
                                settings.PolicySettings = policySettings;
                                instance.Storages.Add(settings);
                            });
                        }
                    }

                    if (instance.Version <= 2)
                    {
                        SettingsSerializer<Configuration_v3> serializer_v3 = new SettingsSerializer<Configuration_v3>();
                        Configuration_v3 old_instance_v3 = serializer_v3.Load();

                        if (old_instance_v3 != null && serializer_v3.FileExists())
                        {
                            instance.UserSettings = old_instance_v3.UserSettings.ToUserSettings();
                            var policySettings = old_instance_v3.UserSettings.ToDrivePolicySettings();
                            // Clears the list before adding storages, so running the v1 step first
                            // does not leave duplicates.
                            instance.Storages.Clear();
                            old_instance_v3.Storages.ForEach(storageV3 =>
                            {
                                var settings = storageV3.ToStorageSettings();
                                settings.PolicySettings = policySettings;
                                instance.Storages.Add(settings);
                            });
                        }
                    }

                    // The version is raised and saved even when no older file was found. The
                    // upgrade therefore runs only once.
                    instance.Version = CURRENT_VERSION;
                    mSerializer.Save(instance);
                }
            }
        }

        /// <summary>
        /// Returns file URL for the specified relative path.
        /// </summary>
        /// <param name="relativePath">Path relative to local root (.DorviVio)</param>
        public string GetFileUrlByRelativePath(string relativePath)
        {
            // Throws if no storage matches the path, because the lookup returns null.
            return GetSiteByRelativePath(relativePath).GetServerPath(relativePath, false);
        }

        /// <summary>
        /// Returns relative path for the specified file URL.
        /// </summary>
        /// <param name="fileUrl">URL of the file</param>
        public string GetRelativePathByFileUrl(string fileUrl)
        {
            return GetSiteByUrl(fileUrl).GetLocalRelativePath(fileUrl);
        }

        /// <summary>
        /// Saves stored instance.
        /// </summary>
        public static new void Save()
        {
            // Nothing has been loaded yet, so there is nothing to save.
            if (mInstance == null) return;

            // Locks oLock here, while the lookup methods lock oldLock, so saving and looking up
            // are not serialized against each other.
            lock (oLock)
            {
                CommonSettings.Save();
                SyncStateSettings.Save();
                // Stamps the current version so the next load does not trigger an upgrade.
                mInstance.Version = CURRENT_VERSION;
                mSerializer.Save(mInstance);

                // Rewrites the location file only when the home folder has changed, comparing
                // without regard to case or surrounding spaces. UserSettings.HomeFolder must not
                // be null.
                string folderLink = File.Exists(ESFolderLink) ? (File.ReadAllText(ESFolderLink) ?? "") : "";
                if (!folderLink.Trim().ToLower().Equals(mInstance.UserSettings.HomeFolder.ToLower()))
                    File.WriteAllText(ESFolderLink, mInstance.UserSettings.HomeFolder);
            }
        }

        /// <summary>
        /// Returns a site with specified name.
        /// </summary>
        /// <param name="name">Site Name.</param>
        public StorageSettings GetSiteByName(string name)
        {
            lock (oldLock)
            {
                return Storages.Find(sp => sp.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Returns a site for provided relative path.
        /// </summary>
        /// <param name="relPath">relative path</param>
        public StorageSettings GetSiteByRelativePath(string relPath)
        {
            lock (oldLock)
            {
                // Matches either the drive root itself or a path below it. The trailing backslash
                // keeps "Docs" from matching "Docs2\a".
                return Storages.Find(s => relPath.Equals(s.Name, StringComparison.InvariantCultureIgnoreCase) || relPath.StartsWith($@"{s.Name}\", StringComparison.InvariantCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Returns a site for provided ServerURL.
        /// </summary>
        /// <param name="fileUrl">path</param>
        public StorageSettings GetSiteByUrl(string fileUrl)
        {
            lock (oldLock)
            {
                // Compares the URL with the storage URL minus its last separator, so a drive's
                // root URL given without a trailing slash still matches. This assumes each storage
                // Url ends with its separator.
                var config = Storages.Find(s => fileUrl.Equals(s.Url.Substring(0, s.Url.Length - s.PathSeparator.Length), StringComparison.InvariantCultureIgnoreCase) || fileUrl.StartsWith(s.Url, StringComparison.InvariantCultureIgnoreCase));
                if (config == null)
                {
                    // Falls back to URLs of the form "<guid>://..." and resolves the drive by its
                    // DriveId.
                    var urlNameLen = fileUrl.IndexOf("://");
                    if (urlNameLen != -1 && Guid.TryParse(fileUrl.Substring(0, urlNameLen), out var storageId))
                    {
                        config = Storages.Find(s => s.DriveId.Equals(storageId));
                    }
                }
                return config;
            }
        }

        /// <summary>
        /// Returns user specified home folder.
        /// </summary>
        /// <returns></returns>
        public string GetHomeFolder()
        {
            lock (oldLock)
            {
                return UserSettings.HomeFolder;
            }
        }

        /// <summary>
        /// Returns PolicySettings for a specific Storage.
        /// </summary>
        /// <param name="driveId">Identifier of the Storage</param>
        public DrivePolicySettings GetPolicySettings(Guid driveId)
        {
            return Storages?.Find(s => s.DriveId == driveId)?.PolicySettings;
        }

        /// <summary>
        /// Returns PolicySettings for a specific Storage.
        /// </summary>
        /// <param name="driveId">Identifier of the Storage</param>
        public DrivePolicySettings GetPolicySettings(int driveId)
        {
            return Storages?.Find(s => s.Id == driveId)?.PolicySettings;
        }

        /// <summary>
        /// Returns PolicySettings for a specific Storage.
        /// </summary>
        /// <param name="driveName">Name of the Storage</param>
        public DrivePolicySettings GetPolicySettings(string driveName)
        {
            // Unlike GetSiteByName, this match is case-sensitive and takes no lock.
            return Storages?.Find(s => s.Name.Equals(driveName))?.PolicySettings;
        }

        /// <summary>
        /// Returns PolicySettings for a specific Storage.
        /// </summary>
        /// <param name="url">Starting Url of the Storage</param>
        public DrivePolicySettings GetPolicySettingsForUrl(string url)
        {
            return Storages?.Find(s => url.StartsWith(s.Url))?.PolicySettings;
        }

        /// <summary>
        /// Returns the StorageName for a specific file.
        /// </summary>
        /// <param name="fileLink">Name of the file</param>
        public string GetStorageNameByUrl(string fileLink)
        {
            // Matches in either direction, so a parent URL of a drive also returns that drive's
            // name. The first storage that matches wins.
            return Storages?.Find(
                site => fileLink.StartsWith(site.Url) || site.Url.StartsWith(fileLink)
            )?.Name;
        }

        /// <summary>
        /// Feature specific settings
        /// </summary>
        public OutlookSettings OutlookSettings => OutlookSettings.Instance;

        /// <summary>
        /// Version number applied to this config file.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Logged on user settings
        /// </summary>
        public UserSettings UserSettings { get; set; }

        /// <summary>
        /// Sites configured for the current user.
        /// </summary>
        public List<StorageSettings> Storages { get; set; }

        public List<StorageProperties> StorageProperties { get; set; }

        /// <summary>
        /// Supported extensions for zipped document packages.
        /// </summary>
        public List<string> ZipExtensions { get; set; }

        /// <summary>
        /// Represents whether the Network connection is available or not.
        /// </summary>
        public bool IsOnline { get; set; }

        /// <summary>
        /// Multi-part download/upload size.
        /// </summary>
        public int PartSize { get; set; }

        /// <summary>
        /// Debug mode settings
        /// </summary>
        public DebugSettings Debug { get; set; }

        /// <summary>
        /// Categories of drives
        /// </summary>
        public List<DriveCategory> DriveCategories { get; set; }

        /// <summary>
        /// Is user backup drive enabled
        /// </summary>
        public bool IsEnableUserBackupDrive { get; set; }

        /// <summary>
        /// Date & Time when last config retrieval was successful.
        /// </summary>
		[XmlIgnore]
        public DateTime LastConfigRetrieval
        {
            get => fSyncStateSettings.LastConfigRetrieval;
            set => fSyncStateSettings.LastConfigRetrieval = value;
        }

        /// <summary>
        /// Auto provision login setting
        /// </summary>
		[XmlIgnore]
        public bool AutoProvision
        {
            get => fCommonSettings.IsAutoProvision;
            set => fCommonSettings.IsAutoProvision = value;
        }

        /// <summary>
        /// Has the user viewed the Homing Days message before
        /// </summary>
        public bool HomingDaysFirstRun { get; set; }

        /// <summary>
        /// Have the user upgraded to Version 8.1.0 before
        /// </summary>
        public bool Upgrade810FirstRun { get; set; }

        private CommonSettings fCommonSettings;
        private SyncStateSettings fSyncStateSettings;

        /// <summary>
        /// Constructor
        /// </summary>
        public Configuration()
        {
            fCommonSettings = CommonSettings.Instance;
            fSyncStateSettings = SyncStateSettings.Instance;

            // Collections start empty so a freshly created config can be used before anything is
            // loaded.
            UserSettings = new UserSettings();
            Storages = new List<StorageSettings>();
            StorageProperties = new List<StorageProperties>();
            ZipExtensions = new List<string>();

            IsOnline = true;
            HomingDaysFirstRun = true;
            Upgrade810FirstRun = true;
            Debug = new DebugSettings();
        }
    }

}
