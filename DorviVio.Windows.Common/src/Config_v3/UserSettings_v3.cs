/*
 * Holds user and policy settings read from an older settings document and turns them into the
 * current UserSettings and DrivePolicySettings types. Properties marked XmlIgnore store nothing
 * here: they read and write the CommonSettings object taken from
 * SettingsBase<CommonSettings>.Instance when this object is built. Those values therefore never
 * appear in this type's XML, and changes to them land in that object. The other properties are
 * plain serialized values. Each conversion method builds a new object and reads the forwarding
 * properties at call time.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Provision;
using GalsaRio.Common.Config;
using System;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Config_v3
{
    public class UserSettings_v3
    {
        /// <summary>
        /// Starts true, so a file without a DesktopSync element loads with desktop sync on.
        /// </summary>
        bool fDesktopSync = true;

        /// <summary>
        /// Reads and writes fConfigBasic.Url, so a deserialized file cannot set it; the same holds
        /// for every XmlIgnore property below that forwards to fConfigBasic.
        /// </summary>
        [XmlIgnore]
        public string Url
        {
            get => fConfigBasic.Url;
            set => fConfigBasic.Url = value;
        }

        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IsValid { get; set; }
        public bool IsFirstRun { get; set; }

        /// <summary>
        /// Exposed as SyncES here but stored as SyncInterval in the common settings.
        /// </summary>
        [XmlIgnore]
        public int SyncES
        {
            get => fConfigBasic.SyncInterval;
            set => fConfigBasic.SyncInterval = value;
        }

        public bool EditableWS { get; set; }
        public bool EditableStorages { get; set; }

        public bool ExternalSharing { get; set; }
        public bool OTPRequired { get; set; }
        public bool ExpireRequired { get; set; }
        /// <summary>
        /// Forwards to IsSSO, which IsConfigured accepts in place of a user name.
        /// </summary>
        [XmlIgnore]
        public bool IsUsingAD
        {
            get => fConfigBasic.IsSSO;
            set => fConfigBasic.IsSSO = value;
        }
        [XmlIgnore]
        public string HomeFolder
        {
            get => fConfigBasic.HomeFolder;
            set => fConfigBasic.HomeFolder = value;
        }
        [XmlIgnore]
        public bool ShowNotifications
        {
            get => fConfigBasic.IsShowNotifications;
            set => fConfigBasic.IsShowNotifications = value;
        }
        [XmlIgnore]
        public bool ShowMainWindow
        {
            get => fConfigBasic.IsShowMainWindow;
            set => fConfigBasic.IsShowMainWindow = value;
        }

        public bool MultiAD { get; set; }
        public long MaxUploadFileSize { get; set; }
        public int MaxUploadNumber { get; set; }
        public bool ExpireRequiredForUploadRequest { get; set; }
        public bool OtpRequiredForUploadRequest { get; set; }

        public bool FileSizeRequired { get; set; }
        public bool FileExtensionRequired { get; set; }

        public string FileExtensions { get; set; }

        public bool NumberOfUploadRequired { get; set; }
        public bool NumberOfDownloadRequired { get; set; }
        public int MaxDownloadNumber { get; set; }
        public string FileSizeMeasure { get; set; }

        public bool EnableSMS { get; set; }
        public bool InternalSharing { get; set; }
        public bool UploadRequests { get; set; }

        /// <summary> 
        /// Homing Avatar Range
        /// </summary> 
        public int HomingDays { get; set; }

        /// <summary> 
        /// Share Link Duration
        /// </summary> 
        public int DefaultShareDuration { get; set; }

        /// <summary> 
        /// Upload request Link Duration
        /// </summary>         
        public int DefaultURDuration { get; set; }

        public int MaxDuration { get; set; }

        /// <summary>
        /// Viewable Media
        /// </summary>         
        public string ViewOnlyTypes { get; set; }
        public bool ViewOnlySupported { get; set; }
        public string ThumbnailSupportedExtensions { get; set; }
        public string ShareTermsAndConditions { get; set; }
        public string OTPLabel { get; set; }
        public bool WhiteList { get; set; }
        public bool ShareFolder { get; set; }
        public bool ShareFolderExpireRequired { get; set; }

        /// <summary>
        /// DefaultShareFolderDuration
        /// </summary>         
        public int DefaultShareFolderDuration { get; set; }
        public int SharedInItemsCount { set; get; }

        /// <summary>
        ///  set/get desktop sync flag
        /// </summary>
        public bool DesktopSync
        {
            get => fDesktopSync;
            set => fDesktopSync = value;
        }
        public TLSProtocolForClientAppsType TLSProtocolForClientApps { get; set; }

        /// <summary>
        /// True when Url is set and either a user name is present or IsUsingAD is on. Example: Url
        /// set, UserName empty and IsUsingAD true → true; Url empty → false whatever the other
        /// values are.
        /// </summary>
        [XmlIgnore]
        public bool IsConfigured
        {
            get
            {
                return !String.IsNullOrEmpty(Url) && (!string.IsNullOrEmpty(UserName) || IsUsingAD);
            }
        }

        /// <summary>
        /// Field initializers run before any constructor body, so this object is already in place
        /// when XmlSerializer builds the type and before any forwarding property is touched.
        /// </summary>
        CommonSettings fConfigBasic = SettingsBase<CommonSettings>.Instance;

        /// <summary>
        /// Builds a new UserSettings from the current values, with Url, SyncES, IsUsingAD,
        /// HomeFolder, ShowNotifications and ShowMainWindow read through fConfigBasic. Sharing
        /// policy values such as ExternalSharing, OTPRequired and DefaultShareDuration go to
        /// ToDrivePolicySettings instead, and EnableSMS is copied by both methods.
        /// </summary>
        public UserSettings ToUserSettings()
        {
            return new UserSettings()
            {
                Url = this.Url,
                UserName = this.UserName,
                Password = this.Password,
                IsValid = this.IsValid,
                IsFirstRun = this.IsFirstRun,
                SyncES = this.SyncES,
                EnableSMS = this.EnableSMS,
                EditableWS = this.EditableWS,
                EditableStorages = this.EditableStorages,
                IsUsingAD = this.IsUsingAD,
                HomeFolder = this.HomeFolder,
                ShowNotifications = this.ShowNotifications,
                ShowMainWindow = this.ShowMainWindow,
                MultiAD = this.MultiAD,
                MaxUploadFileSize = this.MaxUploadFileSize,
                MaxUploadNumber = this.MaxUploadNumber,
                ExpireRequiredForUploadRequest = this.ExpireRequiredForUploadRequest,
                OtpRequiredForUploadRequest = this.OtpRequiredForUploadRequest,
                FileSizeRequired = this.FileSizeRequired,
                FileExtensionRequired = this.FileExtensionRequired,
                FileExtensions = this.FileExtensions,
                NumberOfUploadRequired = this.NumberOfUploadRequired,
                FileSizeMeasure = this.FileSizeMeasure,
                UploadRequests = this.UploadRequests,
                HomingDays = this.HomingDays,
                DefaultURDuration = this.DefaultURDuration,
                MaxDuration = this.MaxDuration,
                ViewOnlyTypes = this.ViewOnlyTypes,
                ViewOnlySupported = this.ViewOnlySupported,
                ThumbnailSupportedExtensions = this.ThumbnailSupportedExtensions,
                ShareTermsAndConditions = this.ShareTermsAndConditions,
                OTPLabel = this.OTPLabel,
                WhiteList = this.WhiteList,
                SharedInItemsCount = this.SharedInItemsCount,
                DesktopSync = this.DesktopSync,
                TLSProtocolForClientApps = this.TLSProtocolForClientApps
            };
        }

        /// <summary>
        /// Builds a new DrivePolicySettings that holds the sharing and share-folder policy values.
        /// </summary>
        public DrivePolicySettings ToDrivePolicySettings()
        {
            return new DrivePolicySettings()
            {
                ExternalSharing = this.ExternalSharing,
                InternalSharing = this.InternalSharing,
                DefaultShareDuration = this.DefaultShareDuration,
                OTPRequired = this.OTPRequired,
                ExpireRequired = this.ExpireRequired,
                EnableSMS = this.EnableSMS,
                ShareFolder = this.ShareFolder,
                ShareFolderExpireRequired = this.ShareFolderExpireRequired,
                DefaultShareFolderDuration = this.DefaultShareFolderDuration,
            };
        }
    }
}
