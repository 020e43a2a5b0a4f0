/*
 * Policy-wide settings laid out for XmlSerializer: public fields and properties become elements,
 * and the three list fields name their items with XmlArrayItem.
 */
using DorviVio.Windows.Common.Provision;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Provision
{
    public class Settings
    {
        public SettingsStorages Storages;
        public bool IsWebEditEnabled { get; set; }
        public Passcode Passcode;
        public int HomingDays;
        public bool DownloadConfirmation;
        public RequestForFileUpload RequestForFileUpload;
        public int MaxDuration;
        public string ViewOnlyTypes;
        public bool ViewOnlySupported;
        public long ViewOnlySizeLimit;
        public string ThumbnailSupportedExtensions;
        public string ShareTermsAndConditions;
        public string ShareFROTPLabel;
        public bool DocumentTagsConfigured;
        /// <summary>
        /// EnableSMS, UploadRequests and DesktopSync start true, and XmlSerializer keeps that
        /// starting value when the element is absent; every other bool starts false.
        /// </summary>
        public bool EnableSMS = true;
        public bool UploadRequests = true;
        public bool DesktopSync = true;
        public bool EnableCheckOut;
        public bool EnableFileVersions;
        public TLSProtocolForClientAppsType TLSProtocolForClientApps;
        /// <summary>
        /// Each element inside this list is read as a StorageProp entry.
        /// </summary>
        [XmlArrayItem("StorageProp")]
        public List<StorageProp> SupportedStorages;
        [XmlArrayItem("NewDocument")]
        public List<NewDocument> NewDocuments;
        [XmlArrayItem("DriveCategory")]
        public List<DriveCategory> DriveCategories;
        public UploadFileNotification UploadFileNotification;
    }
}
