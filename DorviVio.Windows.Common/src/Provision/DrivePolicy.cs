/*
 * Carries one storage's sharing, upload and share-folder policy flags as plain properties. It is
 * built empty, as a copy of another DrivePolicy, or from legacy Settings_v0. Policy_v0.ToPolicy
 * uses the last form to give the converted Policy and each of its storages a DrivePolicy.
 */
using DorviVio.Windows.Common.EsShare2;

using System.Collections.Generic;

namespace DorviVio.Windows.Common.Provision
{
    public class DrivePolicy
    {
        public bool UploadRequests { get; set; }

        public bool ExternalSharing { get; set; }

        public bool InternalSharing { get; set; }

        public int DefaultShareDuration { get; set; }

        public bool OTPRequired { get; set; }

        public bool ExpireRequired { get; set; }

        public bool EnableSMS { get; set; }

        public bool ShareFolder { get; set; }

        public bool ShareFolderExpireRequired { get; set; }

        public int DefaultShareFolderDuration { get; set; }

        public long UploadRestrictionSize { get; set; }

        public string UploadRestrictionTypes { get; set; }

        public bool DesktopSync { get; set; }

        public int ExternalShareDownloadAttempts { get; set; }
        public bool ShareFolderAutoDeleteEnabled { get; set; }
        public bool ShareFolderExternal { get; set; }
        public bool ShareFolderOTPRequired { get; set; }
        public long ShareFolderFileSizeLimit { get; set; }
        public bool ShareFolderFileExtensionsWhiteList { get; set; }
        public string ShareFolderFileExtensions { get; set; }
        public PolicyNotificationState Notifications { get; set; }

        public List<OtpFormat> OTPFormats { get; set; }

        public bool TrackChanges { get; set; }

        public RequestForFileUpload RequestForFileUpload { get; set; }

        public DrivePolicy()
        {
        }

        /// <summary>
        /// Copies all properties of drivePolicy. drivePolicy.OTPFormats must be non-null, because
        /// the List&lt;OtpFormat&gt; constructor throws ArgumentNullException on null.
        /// </summary>
        public DrivePolicy(DrivePolicy drivePolicy)
        {
            this.ExternalSharing = drivePolicy.ExternalSharing;
            this.InternalSharing = drivePolicy.InternalSharing;
            this.DefaultShareDuration = drivePolicy.DefaultShareDuration;
            this.OTPRequired = drivePolicy.OTPRequired;
            this.ExpireRequired = drivePolicy.ExpireRequired;
            this.EnableSMS = drivePolicy.EnableSMS;
            this.ShareFolder = drivePolicy.ShareFolder;
            this.ShareFolderExpireRequired = drivePolicy.ShareFolderExpireRequired;
            this.DefaultShareFolderDuration = drivePolicy.DefaultShareFolderDuration;
            this.UploadRestrictionSize = drivePolicy.UploadRestrictionSize;
            this.UploadRestrictionTypes = drivePolicy.UploadRestrictionTypes;
            this.DesktopSync = drivePolicy.DesktopSync;
            this.ExternalShareDownloadAttempts = drivePolicy.ExternalShareDownloadAttempts;
            this.Notifications = drivePolicy.Notifications;
            // The new list holds the same OtpFormat objects as the source. Adding or removing
            // entries stays local, but editing an entry shows in both policies. Notifications and
            // RequestForFileUpload are assigned as they are.
            this.OTPFormats = new List<OtpFormat>(drivePolicy.OTPFormats);
            this.ShareFolderAutoDeleteEnabled = drivePolicy.ShareFolderAutoDeleteEnabled;
            this.UploadRequests = drivePolicy.UploadRequests;
            this.ShareFolderExternal = drivePolicy.ShareFolderExternal;
            this.ShareFolderOTPRequired = drivePolicy.ShareFolderOTPRequired;
            this.ShareFolderFileSizeLimit = drivePolicy.ShareFolderFileSizeLimit;
            this.ShareFolderFileExtensionsWhiteList = drivePolicy.ShareFolderFileExtensionsWhiteList;
            this.ShareFolderFileExtensions = drivePolicy.ShareFolderFileExtensions;
            this.RequestForFileUpload = drivePolicy.RequestForFileUpload;
            this.TrackChanges = drivePolicy.TrackChanges;
        }

        /// <summary>
        /// Builds from legacy settings by copying only the fields that Settings_v0 shares with this
        /// class, and settings must be non-null. UploadRequests, OTPFormats, RequestForFileUpload,
        /// TrackChanges, Notifications and the upload-restriction members are not set and keep
        /// their defaults of false, 0 or null. So do the share-folder external, OTP, size and
        /// extension members.
        /// </summary>
        public DrivePolicy(Provision_v0.Settings_v0 settings)
        {
            this.ExternalSharing = settings.ExternalSharing;
            this.InternalSharing = settings.InternalSharing;
            this.DefaultShareDuration = settings.DefaultShareDuration;
            this.OTPRequired = settings.OTPRequired;
            this.ExpireRequired = settings.ExpireRequired;
            this.EnableSMS = settings.EnableSMS;
            this.ShareFolder = settings.ShareFolder;
            this.ShareFolderExpireRequired = settings.ShareFolderExpireRequired;
            this.DefaultShareFolderDuration = settings.DefaultShareFolderDuration;
            this.DesktopSync = settings.DesktopSync;
            // Settings_v0 has no download-attempt field, so this value is fixed at 0.
            this.ExternalShareDownloadAttempts = 0;
            this.ShareFolderAutoDeleteEnabled = settings.ShareFolderAutoDeleteEnabled;
        }
    }
}
