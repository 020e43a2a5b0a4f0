/*
 * Holds the Outlook add-in options saved in "OutlookAddin.configuration" and resolves the chosen
 * storage against the storage list of Configuration.Instance. SelectedStorageUrl keeps a URL only
 * if it matches a listed storage, trying the raw value first and then the value with a trailing
 * separator. Two read-only lookups turn the kept URL back into a StorageSettings or a StorageInfo.
 * CopyFrom moves user credentials and storages into the shared configuration and then calls that
 * setter, so the selection is checked against the storages it has just copied.
 */
using GalsaRio.Common.Config;
using GalsaRio.Log;
using System;
using System.Collections.Generic;
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.Config
{
    [SerializerSettings("OutlookAddin.configuration")]
    public class OutlookSettings : SettingsBase<OutlookSettings>
    {
        private int fDefaulExpiryDays;
        private string fSelectedStorageUrl = "";
        private int fMoreThatSizeMb = 1;

        public string SelectedStorageUrl
        {
            get { return fSelectedStorageUrl; }
            set
            {
                string sharesAccessPath = (value != null) ?
                    (value.StartsWith("\\\\") ? value + "\\" : value + "/") :
                    null;

                List<StorageSettings> sites = Configuration.Instance.Storages;
                if (!string.IsNullOrEmpty(value))
                {
                    // When no storages are loaded yet the value cannot be checked, so it is kept
                    // as given.
                    if ((sites == null) || (sites.Count == 0))
                    {
                        fSelectedStorageUrl = value;
                    }
                    else if (sites.Exists(s => s.Url != null && s.Url.Equals(value, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        fSelectedStorageUrl = value;
                    }
                    else if (sites.Exists(s => s.Url != null && s.Url.Equals(sharesAccessPath, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        fSelectedStorageUrl = sharesAccessPath;
                    }
                    else
                    {
                        // A URL that matches no listed storage in either form clears the
                        // selection.
                        fSelectedStorageUrl = "";
                    }
                }
                else
                    fSelectedStorageUrl = "";
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public StorageSettings SelectedEsStorage
        {
            get
            {
                string sharesAccessPath = (fSelectedStorageUrl != null) ?
                    (fSelectedStorageUrl.StartsWith("\\\\") ? fSelectedStorageUrl + "\\" : fSelectedStorageUrl + "/") :
                    null;

                List<StorageSettings> sites = Configuration.Instance.Storages;
                // Tries an exact case-insensitive URL match first, then the separator-suffixed
                // form, and returns null when neither matches or there is no storage list.
                StorageSettings ret = ((sites != null) ? sites.Find(s => s.Url.Equals(
                    fSelectedStorageUrl, StringComparison.CurrentCultureIgnoreCase)) : null);
                if (ret == null)
                    ret = ((sites != null) ? sites.Find(s => s.Url.Equals(
                        sharesAccessPath, StringComparison.CurrentCultureIgnoreCase)) : null);
                return ret;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public StorageInfo SelectedStorage
        {
            get
            {
                // Unlike SelectedEsStorage, only an exact case-insensitive match counts here; the
                // separator-suffixed form is not tried.
                List<StorageSettings> sites = Configuration.Instance.Storages;
                StorageSettings searchStorage = ((sites != null) ? sites.Find(s => s.Url.Equals(
                    fSelectedStorageUrl, StringComparison.CurrentCultureIgnoreCase)) : null);
                return (searchStorage != null) ? searchStorage.ToStorageInfo() : null;
            }
        }

        public SendOptions SendOptions { get; set; }

        public bool PasswordProtect { get; set; }

        public int DefaultExpiryDays
        {
            get { return fDefaulExpiryDays; }
            // Clamped to the range 0 to 100, so -5 becomes 0 and 150 becomes 100.
            set { fDefaulExpiryDays = (value < 0) ? 0 : ((value > 100) ? 100 : value); }
        }

        public int MoreThanSizeMb
        {
            get { return fMoreThatSizeMb; }
            // Zero or negative input becomes 1.
            set { fMoreThatSizeMb = (value <= 0) ? 1 : value; }
        }

        public bool IsEditRecList { get; set; }

        public bool IsShowMessageBoxBeforeFinalSend { get; set; }

        public LoggerLevel LogDetailsLevel { get; set; }

        public bool IsSendLastEmailAsCopy { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public long MoreThanSizeBytes
        {
            // Converts megabytes to bytes; for example, 5 gives 5 * 1024 * 1024 = 5242880.
            get { return fMoreThatSizeMb * 1024 * 1024; }
        }

        public void CopyFrom(Configuration oset)
        {
            DorviVio.Windows.Common.Config.Configuration lset = DorviVio.Windows.Common.Config.Configuration.Instance;
            lset.UserSettings.Url = oset.UserSettings.Url;
            lset.UserSettings.UserName = oset.UserSettings.UserName;
            lset.UserSettings.Password = oset.UserSettings.Password;
            lset.UserSettings.IsUsingAD = oset.UserSettings.IsUsingAD;
            SendOptions = oset.OutlookSettings.SendOptions;
            this.PasswordProtect = oset.OutlookSettings.PasswordProtect;
            DefaultExpiryDays = oset.OutlookSettings.DefaultExpiryDays;
            // Replaces the shared storage list with a new list holding the same items;
            // oset.Storages must not be null for the loop.
            lset.Storages = new List<StorageSettings>();
            foreach (var item in oset.Storages)
            {
                lset.Storages.Add(item);
            }

            // Must run after the storages are copied, because the setter checks the URL against
            // Configuration.Instance.Storages.
            SelectedStorageUrl = oset.OutlookSettings.SelectedStorageUrl;
        }

    }
}
