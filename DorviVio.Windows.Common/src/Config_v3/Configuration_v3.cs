using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GalsaRio.Common.Config;

namespace DorviVio.Windows.Common.Config_v3
{
    /// <summary>
    /// Singleton Configuration class.
    /// Handles settings load/save and upgrades.
    /// </summary>
    [SerializerSettings("Configuration.xml", IsEncrypted = true)]
    [XmlRootAttribute("Configuration")]
    public class Configuration_v3 : SettingsBase<Config.Configuration>
    {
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
        [XmlElement("UserSettings")]
        public UserSettings_v3 UserSettings { get; set; }

        /// <summary>
        /// Sites configured for the current user.
        /// </summary>
        [XmlArrayItem("StorageSettings")]
        public List<StorageSettings_v3> Storages { get; set; }

        /// <summary>
        /// This list is written only by the constructor and serialization.
        /// </summary>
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
        /// Current machine serial number.
        /// </summary>
        public string DeviceSerial { get; set; }

        /// <summary>
        /// Date & Time when last config retrieval was successful.
        /// </summary>
		[XmlIgnore]
        public DateTime LastConfigRetrieval
        {
            // Not saved in this file: the value lives in the shared SyncStateSettings instance,
            // which is why it is marked XmlIgnore.
            get => fSyncStateSettings.LastConfigRetrieval;
            set => fSyncStateSettings.LastConfigRetrieval = value;
        }

        /// <summary>
        /// Auto provision login setting
        /// </summary>
		[XmlIgnore]
        public bool AutoProvision
        {
            // Backed by the shared CommonSettings instance rather than this XML file.
            get => fCommonSettings.IsAutoProvision;
            set => fCommonSettings.IsAutoProvision = value;
        }

        /// <summary>
        /// Has the user viewed the Homing Days message before
        /// </summary>
        public bool HomingDaysFirstRun { get; set; }


        private CommonSettings fCommonSettings;
        private SyncStateSettings fSyncStateSettings;

        /// <summary>
        /// Constructor
        /// </summary>
        public Configuration_v3()
        {
            // Binds to the process-wide singletons, so every instance reads and writes the same
            // values.
            fCommonSettings = CommonSettings.Instance;
            fSyncStateSettings = SyncStateSettings.Instance;

            // Lists start empty rather than null, so a file that lacks these elements still loads
            // into usable collections.
            UserSettings = new UserSettings_v3();
            Storages = new List<StorageSettings_v3>();
            StorageProperties = new List<StorageProperties>();
            ZipExtensions = new List<string>();

            IsOnline = true;
            HomingDaysFirstRun = true;
        }
    }
}
