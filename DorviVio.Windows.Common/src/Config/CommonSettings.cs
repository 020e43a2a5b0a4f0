/*
 * Keeps the machine-wide client settings that SettingsBase stores in "DorviVio.configuration",
 * with setters that guard the stored values. Url turns null into an empty string, while
 * SyncInterval and HomeFolder keep their previous value when given an invalid one. Several
 * properties are written under XML element names that differ from the property names.
 */
using System.Xml.Serialization;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using System;

namespace DorviVio.Windows.Common.Config
{
    [SerializerSettings("DorviVio.configuration", IsPreConfigurable = true)]
    public class CommonSettings : SettingsBase<CommonSettings>
    {
        private string fUrl = string.Empty;
        private int fSyncInterval = 5;
        /// <summary>
        /// Defaults to the GalsaRio profile path when that is set, and otherwise to the user's
        /// profile folder.
        /// </summary>
        private string fHomeFolder = string.IsNullOrEmpty(GalsaRio.Common.Constants.ProfilePath) ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) : GalsaRio.Common.Constants.ProfilePath;

        public string Url
        {
            get { return fUrl; }
            set
            {
                fUrl = value ?? string.Empty;
            }
        }

        public int SyncInterval
        {
            get { return fSyncInterval; }
            // Zero or negative input leaves the value unchanged, so the interval starts at 5 and
            // stays at least 1.
            set
            {
                // Ignore invalid values
                if (value > 0)
                    fSyncInterval = value;
            }
        }

        [XmlElement(ElementName = "UseSSO")]
        public bool IsSSO { get; set; }

        public bool IsOAuth { get; set; }

        public string HomeFolder
        {
            get { return fHomeFolder; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    fHomeFolder = value;
            }
        }

        [XmlElement(ElementName = "ShowNotifications")]
        public bool IsShowNotifications { get; set; }

        /// <summary>
        /// Stored in XML under the element name "AutoStart".
        /// </summary>
        [XmlElement(ElementName = "AutoStart")]
        public bool IsShowMainWindow { get; set; }

        [XmlElement(ElementName = "AutoProvision")]
        public bool IsAutoProvision { get; set; } = true;

        [XmlElement(ElementName = "IsUseRegistryUniqueId")]
        public bool IsUseRegistryUniqueId { get; set; }

        [XmlElement(ElementName = "Proxy")]
        public ProxySettings Proxy { get; set; } = new ProxySettings();

        public string DeviceSerial { get; set; }

        public LoggerLevel LogDetailsLevel { get; set; }
    }
}
