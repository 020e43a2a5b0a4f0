/*
 * Keeps sync bookkeeping in an encrypted "DorviVio.syncstate" file through SettingsBase: overall
 * sync times, device status times, the last login status and a last-sync time for each storage.
 * After each load, CheckProcessUpgrade raises an older file version to CURRENT_VERSION and
 * converts version 0 times to UTC. DB_UPGRADE_FROM_VERSION records which version the file had. The
 * update methods make their changes inside UpdateSettings callbacks, and Save sets the current
 * version before it writes the shared instance.
 */
using GalsaRio.Common.Config;
using System;

namespace DorviVio.Windows.Common.Config
{
    public class SyncStateStorage
    {
        private string fStorageName = string.Empty;

        public string StorageName
        {
            get { return fStorageName; }
            set { fStorageName = value ?? string.Empty; }
        }

        public DateTime LastSiteSync { get; set; }
    }

    [SerializerSettings("DorviVio.syncstate", IsEncrypted = true)]
    [SerializerEvents(AfterLoad = "CheckProcessUpgrade")]
    public class SyncStateSettings : SettingsBase<SyncStateSettings>
    {
        public static readonly int CURRENT_VERSION = 4;
        /// <summary>
        /// Stays int.MaxValue until an upgrade runs; after that it holds the file version that was
        /// upgraded from.
        /// </summary>
        public static int DB_UPGRADE_FROM_VERSION = int.MaxValue;

        private string fLastSync = string.Empty;

        public int Version { get; set; }
        public DateTime LastSyncTime { get; set; } = DateTime.MinValue;

        public string LastSync
        {
            get { return fLastSync; }
            set { fLastSync = value ?? string.Empty; }
        }

        public DateTime LastConfigRetrieval { get; set; } = DateTime.MinValue;

        public DateTime LastDeviceStatusRefresh { get; set; } = DateTime.MinValue;

        public DateTime LastDeviceStatusActive { get; set; } = DateTime.MinValue;

        public int LastLoginStatus { get; set; } = -100;

        public int LastHomingDaysOver { get; set; }
        public int HomingDaysTamperCount { get; set; }

        public SyncStateStorageIndexer Storages { get; set; }

        /// <summary>
        /// Returns DateTime.MinValue for a storage with no entry.
        /// </summary>
        public DateTime GetLastSiteSync(string storageName)
        {
            SyncStateStorage storage = Storages[storageName];
            if (storage == null) return DateTime.MinValue;
            return storage.LastSiteSync;
        }

        public SyncStateSettings()
        {
            Storages = new SyncStateStorageIndexer();
        }

        public void UpdateLastSyncTime(DateTime lastSyncTime)
        {
            UpdateSettings(ss =>
            {
                ss.LastSyncTime = lastSyncTime;
                // LastSync holds the same moment as text, in the current culture's default format.
                ss.LastSync = lastSyncTime.ToString();
                return true;
            });
        }

        public void UpdateStorageLastSiteSync(string storageName, DateTime lastSiteSync)
        {
            UpdateSettings(ss =>
            {
                // Updates the existing entry for the name or adds a new one, so this method never
                // adds a second entry for a name.
                SyncStateStorage storage = Storages.Find(s => s.StorageName == storageName);
                if (storage == null)
                {
                    storage = new SyncStateStorage { StorageName = storageName, LastSiteSync = lastSiteSync };
                    Storages.Add(storage);
                }
                else
                {
                    storage.LastSiteSync = lastSiteSync;
                }
                return true;
            });
        }

        public void RefreshStorages(System.Collections.Generic.List<string> storageNames)
        {
            UpdateSettings(ss =>
            {
                // Drops entries whose names are no longer listed, then adds the missing names with
                // DateTime.MinValue; entries that stay keep their times. For example, entries A
                // and B with the list B and C leave B unchanged and add C.
                Storages.RemoveAll(s => !storageNames.Contains(s.StorageName));

                foreach (string sName in storageNames)
                {
                    if (!Storages.Exists(s => s.StorageName == sName))
                    {
                        Storages.Add(new SyncStateStorage { StorageName = sName, LastSiteSync = DateTime.MinValue });
                    }
                }
                return true;
            });
        }

        public static void CheckProcessUpgrade(SyncStateSettings instance)
        {
            // A null instance together with an existing file skips the upgrade.
            bool isWriteFailed = (instance == null) && mSerializer.FileExists();
            if (!isWriteFailed)
            {
                // Each branch sets Version to CURRENT_VERSION, so only the first matching branch
                // runs. A file at version 2 sets DB_UPGRADE_FROM_VERSION to 2, becomes version 4
                // and is saved once.
                if (instance.Version == 0)
                {
                    // Version 0 records 0 even over an earlier value; the later branches record
                    // only while nothing is recorded yet.
                    DB_UPGRADE_FROM_VERSION = 0;
                    instance.Version = CURRENT_VERSION;

                    // Converting local date/time values to UTC
                    instance.LastConfigRetrieval = instance.LastConfigRetrieval.ToUniversalTime();
                    instance.LastDeviceStatusRefresh = instance.LastDeviceStatusRefresh.ToUniversalTime();
                    instance.LastDeviceStatusActive = instance.LastDeviceStatusActive.ToUniversalTime();
                    foreach (SyncStateStorage ssStorage in instance.Storages)
                    {
                        ssStorage.LastSiteSync = ssStorage.LastSiteSync.ToUniversalTime();
                    }

                    // Save writes the shared mInstance, not the instance parameter, and does
                    // nothing while mInstance is null.
                    Save();
                }
                if (instance.Version == 1)
                {
                    if (DB_UPGRADE_FROM_VERSION == int.MaxValue)
                        DB_UPGRADE_FROM_VERSION = 1;
                    instance.Version = CURRENT_VERSION;
                    Save();
                }
                if (instance.Version == 2)
                {
                    if (DB_UPGRADE_FROM_VERSION == int.MaxValue)
                        DB_UPGRADE_FROM_VERSION = 2;
                    instance.Version = CURRENT_VERSION;
                    Save();
                }

                if (instance.Version == 3)
                {
                    if (DB_UPGRADE_FROM_VERSION == int.MaxValue)
                        DB_UPGRADE_FROM_VERSION = 3;
                    instance.Version = CURRENT_VERSION;
                    Save();
                }
            }
        }

        /// <summary>
        /// Sets Version under the shared lock just before serializing, so each file written here
        /// carries the current version.
        /// </summary>
        public static void Save()
        {
            if (mInstance == null) return;

            lock (oLock)
            {
                mInstance.Version = CURRENT_VERSION;
                mSerializer.Save(mInstance);
            }
        }
    }

    public class SyncStateStorageIndexer : System.Collections.Generic.List<SyncStateStorage>
    {
        /// <summary>
        /// Left out of the XML so only the list items are serialized; returns the first entry with
        /// the exact name, or null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public SyncStateStorage this[string storageName]
        {
            get
            {
                return Find(s => s.StorageName == storageName);
            }
        }
    }
}
