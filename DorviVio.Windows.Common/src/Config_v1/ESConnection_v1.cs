/*
 * Holds an older flat record of a user's connection state, account limits and sharing policy, and
 * splits it into the two newer settings types. Both conversion methods only read fields and build
 * new objects, so they can be called in any order and more than once. IsOnline, StorageType,
 * LastAttempt and UploadPath are read by neither method, so converting drops them.
 */
using DorviVio.Windows.Common.Config;

namespace DorviVio.Windows.Common.Config_v1
{
    public class ESConnection_v1
    {
        /// <summary>
        /// Strings start empty rather than null, and StorageType starts at -1 rather than 0. These
        /// are the values a caller sees for anything never assigned.
        /// </summary>
        private string fUserName = string.Empty;
        private string fPassword = string.Empty;
        /// <summary>
        /// The first-run, online, both editing, external-sharing, OTP, expiry, last-attempt and SMS
        /// flags all start true; every other flag starts false.
        /// </summary>
        private bool fIsFirstRun = true;
        private bool fIsOnline = true;
        private int fStorageType = -1;
        private bool fEditableWS = true;
        private bool fEditableStorages = true;
        private bool fExternalSharing = true;
        private bool fOTPRequired = true;
        private bool fExpireRequired = true;
        private bool fLastAttempt = true;
        private bool fIsValid;
        private bool fMutliAD;
        private long fMaxUploadFileSize;
        private int fMaxUploadNumber;
        private bool fExpireRequiredForUploadRequest;
        private bool fOtpRequiredForUploadRequest;
        private bool fNumberOfUploadRequired;
        private bool fFileSizeRequired;
        private bool fFileExtensionRequired;
        /// <summary>
        /// FileExtensions, UploadPath and FileSizeMeasure are free text, and no format is checked
        /// here.
        /// </summary>
        private string fFileExtensions = string.Empty;
        private string fUploadPath = string.Empty;
        private string fFileSizeMeasure = string.Empty;
        private bool fEnableSMS = true;
        private bool fInternalSharing;
        private bool fUploadRequests;
        private int fHomingDays;
        private int fDefaultShareDuration;
        private int fDefaultURDuration;
        private int fMaxDuration;
        private string fViewOnlyTypes = string.Empty;
        private bool fViewOnlySupported;

        /// <summary>
        /// Every property in this class is a plain get and set over its backing field, with no
        /// checks or conversion.
        /// </summary>
        public string UserName
        {
            get { return fUserName; }
            set { fUserName = value; }
        }
        public string Password
        {
            get { return fPassword; }
            set { fPassword = value; }
        }
        public bool IsValid
        {
            get { return fIsValid; }
            set { fIsValid = value; }
        }
        public bool IsFirstRun
        {
            get { return fIsFirstRun; }
            set { fIsFirstRun = value; }
        }
        public bool IsOnline
        {
            get { return fIsOnline; }
            set { fIsOnline = value; }
        }
        /// <summary>
        /// Neither conversion method reads this value, so it is lost when the record is converted.
        /// </summary>
        public int StorageType
        {
            get { return fStorageType; }
            set { fStorageType = value; }
        }
        public bool EditableWS
        {
            get { return fEditableWS; }
            set { fEditableWS = value; }
        }
        public bool EditableStorages
        {
            get { return fEditableStorages; }
            set { fEditableStorages = value; }
        }
        public bool ExternalSharing
        {
            get { return fExternalSharing; }
            set { fExternalSharing = value; }
        }
        public bool OTPRequired
        {
            get { return fOTPRequired; }
            set { fOTPRequired = value; }
        }
        public bool ExpireRequired
        {
            get { return fExpireRequired; }
            set { fExpireRequired = value; }
        }
        public bool LastAttempt
        {
            get { return fLastAttempt; }
            set { fLastAttempt = value; }
        }
        public bool MultiAD
        {
            get { return fMutliAD; }
            set { fMutliAD = value; }
        }
        public long MaxUploadFileSize
        {
            get { return fMaxUploadFileSize; }
            set { fMaxUploadFileSize = value; }
        }
        public int MaxUploadNumber
        {
            get { return fMaxUploadNumber; }
            set { fMaxUploadNumber = value; }
        }
        public bool ExpireRequiredForUploadRequest
        {
            get { return fExpireRequiredForUploadRequest; }
            set { fExpireRequiredForUploadRequest = value; }
        }
        public bool OtpRequiredForUploadRequest
        {
            get { return fOtpRequiredForUploadRequest; }
            set { fOtpRequiredForUploadRequest = value; }
        }
        public bool FileSizeRequired
        {
            get { return fFileSizeRequired; }
            set { fFileSizeRequired = value; }
        }
        public bool FileExtensionRequired
        {
            get { return fFileExtensionRequired; }
            set { fFileExtensionRequired = value; }
        }
        public string FileExtensions
        {
            get { return fFileExtensions; }
            set { fFileExtensions = value; }
        }
        /// <summary>
        /// Neither conversion method reads this value either.
        /// </summary>
        public string UploadPath
        {
            get { return fUploadPath; }
            set { fUploadPath = value; }
        }
        public bool NumberOfUploadRequired
        {
            get { return fNumberOfUploadRequired; }
            set { fNumberOfUploadRequired = value; }
        }
        public string FileSizeMeasure
        {
            get { return fFileSizeMeasure; }
            set { fFileSizeMeasure = value; }
        }
        public bool EnableSMS
        {
            get { return fEnableSMS; }
            set { fEnableSMS = value; }
        }
        public bool InternalSharing
        {
            get { return fInternalSharing; }
            set { fInternalSharing = value; }
        }
        public bool UploadRequests
        {
            get { return fUploadRequests; }
            set { fUploadRequests = value; }
        }
        public int HomingDays
        {
            get { return fHomingDays; }
            set { fHomingDays = value; }
        }
        public int DefaultShareDuration
        {
            get { return fDefaultShareDuration; }
            set { fDefaultShareDuration = value; }
        }
        public int DefaultURDuration
        {
            get { return fDefaultURDuration; }
            set { fDefaultURDuration = value; }
        }
        public int MaxDuration
        {
            get { return fMaxDuration; }
            set { fMaxDuration = value; }
        }
        public string ViewOnlyTypes
        {
            get { return fViewOnlyTypes; }
            set { fViewOnlyTypes = value; }
        }
        public bool ViewOnlySupported
        {
            get { return fViewOnlySupported; }
            set { fViewOnlySupported = value; }
        }

        /// <summary>
        /// Carries the account, first-run, editing, upload-request, file-limit, homing, duration
        /// and view-only values. The sharing flags ExternalSharing, InternalSharing, OTPRequired,
        /// ExpireRequired and DefaultShareDuration are left to ToDrivePolicySettings, and EnableSMS
        /// is passed to both methods.
        /// </summary>
        public UserSettings ToUserSettings()
        {
            // IsOnline, LastAttempt and UploadPath are not set on the result, so those properties
            // keep whatever UserSettings starts with.
            return new UserSettings()
            {
                UserName = this.UserName,
                Password = this.Password,
                IsValid = this.IsValid,
                IsFirstRun = this.IsFirstRun,
                EditableWS = this.EditableWS,
                EditableStorages = this.EditableStorages,
                DefaultURDuration = this.DefaultURDuration,
                EnableSMS = this.EnableSMS,
                ExpireRequiredForUploadRequest = this.ExpireRequiredForUploadRequest,
                FileExtensionRequired = this.FileExtensionRequired,
                FileExtensions = this.FileExtensions,
                FileSizeMeasure = this.FileSizeMeasure,
                FileSizeRequired = this.FileSizeRequired,
                HomingDays = this.HomingDays,
                MaxDuration = this.MaxDuration,
                MaxUploadFileSize = this.MaxUploadFileSize,
                MaxUploadNumber = this.MaxUploadNumber,
                MultiAD = this.MultiAD,
                NumberOfUploadRequired = this.NumberOfUploadRequired,
                OtpRequiredForUploadRequest = this.OtpRequiredForUploadRequest,
                UploadRequests = this.UploadRequests,
                ViewOnlySupported = this.ViewOnlySupported,
                ViewOnlyTypes = this.ViewOnlyTypes
            };
        }

        /// <summary>
        /// Fills only six of the policy's 24 properties. Everything else keeps the parameterless
        /// constructor's defaults, including a null OTPFormats, so the result needs OTPFormats set
        /// before it goes through the DrivePolicySettings copy constructor. Compared with Equals
        /// against a fuller policy, the result differs wherever that policy holds a non-default
        /// value in one of the unset properties.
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
                EnableSMS = this.EnableSMS
            };
        }
    }
}
