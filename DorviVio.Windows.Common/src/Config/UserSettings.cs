/*
 * Holds per-user server settings and policy values. Url, SyncES, IsUsingAD, IsOAuth, HomeFolder,
 * ShowNotifications and ShowMainWindow are not stored in this class. They read and write the
 * CommonSettings instance captured at construction and are left out of this class's XML, so they
 * persist with the common settings and keep its input checks. The other properties are plain
 * values; ApiVersion defaults to "0.0", and IsConfigured is derived from the URL and the sign-in
 * mode.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Provision;
using GalsaRio.Common.Config;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Config
{
    public partial class UserSettings
    {
        /// <summary>
        /// A public field, so XmlSerializer reads and writes it like a property.
        /// </summary>
        public List<Provision.OtpFormat> OTPFormats;
        private string fApiVersion = "0.0";
        private bool fDesktopSync = true;
        /// <summary>
        /// Captured when this object is built; if CommonSettings.Instance is later replaced, this
        /// object keeps using the earlier instance.
        /// </summary>
        private CommonSettings fConfigBasic = CommonSettings.Instance;

        public string ApiVersion
        {
            get
            {
                return fApiVersion ?? "0.0";
            }
            set
            {
                // Null or empty input is stored as "0.0", and a null backing value also reads as
                // "0.0".
                fApiVersion = string.IsNullOrEmpty(value) ? "0.0" : value;
            }
        }

        [XmlIgnore]
        public string Url { get => fConfigBasic.Url; set => fConfigBasic.Url = value; }
        public string UserName { get; set; }
        public string Password { get; set; }

        public bool IsValid { get; set; }

        public bool IsFirstRun { get; set; }

        [XmlIgnore]
        public int SyncES { get => fConfigBasic.SyncInterval; set => fConfigBasic.SyncInterval = value; }

        public bool EditableWS { get; set; }
        public bool EditableStorages { get; set; }

        [XmlIgnore]
        public bool IsUsingAD { get => fConfigBasic.IsSSO; set => fConfigBasic.IsSSO = value; }
        [XmlIgnore]
        public bool IsOAuth { get => fConfigBasic.IsOAuth; set => fConfigBasic.IsOAuth = value; }
        [XmlIgnore]
        public string HomeFolder { get => fConfigBasic.HomeFolder; set => fConfigBasic.HomeFolder = value; }
        [XmlIgnore]
        public bool ShowNotifications { get => fConfigBasic.IsShowNotifications; set => fConfigBasic.IsShowNotifications = value; }
        [XmlIgnore]
        public bool ShowMainWindow { get => fConfigBasic.IsShowMainWindow; set => fConfigBasic.IsShowMainWindow = value; }
        public bool MultiAD { get; set; }
        public long MaxUploadFileSize { get; set; }
        public int MaxUploadNumber { get; set; }
        public bool ExpireRequiredForUploadRequest { get; set; }
        public bool OtpRequiredForUploadRequest { get; set; }
        public bool FileSizeRequired { get; set; }
        public bool FileExtensionRequired { get; set; }
        public string FileExtensions { get; set; }
        public bool NumberOfUploadRequired { get; set; }
        public string FileSizeMeasure { get; set; }
        public bool EnableSMS { get; set; }
        public bool UploadRequests { get; set; }
        public int HomingDays { get; set; }
        public int DefaultURDuration { get; set; }
        public int MaxDuration { get; set; }
        public string ViewOnlyTypes { get; set; }
        public bool ViewOnlySupported { get; set; }
        public string ThumbnailSupportedExtensions { get; set; }
        public bool DocumentTagsConfigured { get; set; }
        public string ShareTermsAndConditions { get; set; }
        public string OTPLabel { get; set; }
        public bool WhiteList { get; set; }
        public PolicyNotificationState FileRequestNotifications { get; set; }
        public int SharedInItemsCount { get; set; }

        public bool DesktopSync
        {
            get
            {
                return fDesktopSync;
            }
            set
            {
                fDesktopSync = value;
            }
        }

        public TLSProtocolForClientAppsType TLSProtocolForClientApps { get; set; }

        public List<NewDocument> NewDocuments { get; set; }

        public UploadFileNotification UploadFileNotification { get; set; }

        [XmlIgnore]
        public bool IsUploadFileNotificationConfigured
        {
           // True only when a notification exists and its Message is not empty.
           get { return ((UploadFileNotification != null) && (!string.IsNullOrEmpty(UploadFileNotification.Message))); }
        }

        public bool IsShowUploadFileNotificationPopup { get; set; }
        public bool IsShowUploadFileNotificationBanner { get; set; }
        public DateTime? LastUploadFileNotificationUpdated { get; set; }

        [XmlIgnore]
        public bool IsConfigured
        {
            // Needs a URL plus either a user name or AD sign-in; for example, a URL with an empty
            // user name and IsUsingAD false is not configured.
            get => !string.IsNullOrEmpty(Url) && (!string.IsNullOrEmpty(UserName) || IsUsingAD);
        }
    }
}
