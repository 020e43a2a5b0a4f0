/*
 * Holds one drive's sharing, upload and share-folder policy as a flat set of mutable properties.
 * An instance can be filled from one of three source policy types, copied from another instance,
 * or compared field by field with Equals. The source constructors differ in what they cover: the
 * EsStorage one leaves UploadRequests and RequestForFileUpload unset and translates notification
 * values, the EsShare2 one leaves only RequestForFileUpload unset, and the Provision one and the
 * copy constructor set every property. Each of these four constructors builds OTPFormats as a
 * fresh list of new Provision.OtpFormat items instead of reusing the source's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorviVio.Windows.Common.Config
{
    public class DrivePolicySettings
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
        public EsShare2.PolicyNotificationState Notifications { get; set; }
        public List<Provision.OtpFormat> OTPFormats { get; set; }
        public bool TrackChanges { get; set; }
        public Provision.RequestForFileUpload RequestForFileUpload { get; set; }

        /// <summary>
        /// Leaves every property at its default: false, zero, null strings, and a null OTPFormats
        /// and RequestForFileUpload. OTPFormats must be set before such an instance is passed to
        /// the copy constructor, because that constructor calls ConvertAll on it.
        /// </summary>
        public DrivePolicySettings() : base()
        {
        }

        /// <summary>
        /// Requires a non-null policy with a non-null OTPFormats, since ToList throws on null.
        /// UploadRequests and RequestForFileUpload are never read here, so they stay false and
        /// null.
        /// </summary>
        public DrivePolicySettings(EsStorage.DrivePolicy drivePolicy)
        {
            this.ExternalSharing = drivePolicy.ExternalSharing;
            this.InternalSharing = drivePolicy.InternalSharing;
            this.DefaultShareDuration = drivePolicy.DefaultShareDuration;
            this.OTPRequired = drivePolicy.OTPRequired;
            this.ExpireRequired = drivePolicy.ExpireRequired;
            this.EnableSMS = drivePolicy.EnableSMS;
            this.DefaultShareFolderDuration = drivePolicy.DefaultShareFolderDuration;
            this.UploadRestrictionSize = drivePolicy.UploadRestrictionSize;
            this.UploadRestrictionTypes = drivePolicy.UploadRestrictionTypes;
            this.DesktopSync = drivePolicy.DesktopSync;
            this.ExternalShareDownloadAttempts = drivePolicy.ExternalShareDownloadAttempts;
            // The two notification enums are mapped by name through nested conditionals.
            // DoNotSend, Enabled and SendAll each map to the value of the same name, and any other
            // value becomes SendCompletedOnly.
            this.Notifications = (drivePolicy.Notifications == EsStorage.PolicyNotificationState.DoNotSend) ? EsShare2.PolicyNotificationState.DoNotSend :
                ((drivePolicy.Notifications == EsStorage.PolicyNotificationState.Enabled) ? EsShare2.PolicyNotificationState.Enabled :
                    ((drivePolicy.Notifications == EsStorage.PolicyNotificationState.SendAll) ? EsShare2.PolicyNotificationState.SendAll :
                        EsShare2.PolicyNotificationState.SendCompletedOnly));
            // ConvertAll returns a new list, so adding or removing items on either side afterwards
            // does not affect the other list.
            this.OTPFormats = drivePolicy.OTPFormats.ToList().ConvertAll(o => new Provision.OtpFormat(o));
            this.TrackChanges = drivePolicy.TrackChanges;
            this.ShareFolder = drivePolicy.ShareFolder;
            this.ShareFolderExternal = drivePolicy.ShareFolderExternal;
            this.ShareFolderAutoDeleteEnabled = drivePolicy.ShareFolderAutoDeleteEnabled;
            this.ShareFolderExpireRequired = drivePolicy.ShareFolderExpireRequired;
            this.ShareFolderOTPRequired = drivePolicy.ShareFolderOTPRequired;
            this.ShareFolderFileSizeLimit = drivePolicy.ShareFolderFileSizeLimit;
            this.ShareFolderFileExtensionsWhiteList = drivePolicy.ShareFolderFileExtensionsWhiteList;
            this.ShareFolderFileExtensions = drivePolicy.ShareFolderFileExtensions;
        }

        /// <summary>
        /// Covers all 24 properties. A null OTPFormats on the source makes ConvertAll throw
        /// NullReferenceException.
        /// </summary>
        public DrivePolicySettings(Provision.DrivePolicy drivePolicy)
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
            // Assigned without translation, unlike in the EsStorage constructor, because the
            // source value already has the target enum type.
            this.Notifications = drivePolicy.Notifications;
            this.OTPFormats = drivePolicy.OTPFormats.ConvertAll(o => new Provision.OtpFormat(o));
            this.TrackChanges = drivePolicy.TrackChanges;
            this.ShareFolderAutoDeleteEnabled = drivePolicy.ShareFolderAutoDeleteEnabled;
            // UploadRequests is set here and in the EsShare2 and copy constructors, but never from
            // an EsStorage policy.
            this.UploadRequests = drivePolicy.UploadRequests;
            this.ShareFolderExternal = drivePolicy.ShareFolderExternal;
            this.ShareFolderOTPRequired = drivePolicy.ShareFolderOTPRequired;
            this.ShareFolderFileSizeLimit = drivePolicy.ShareFolderFileSizeLimit;
            this.ShareFolderFileExtensionsWhiteList = drivePolicy.ShareFolderFileExtensionsWhiteList;
            this.ShareFolderFileExtensions = drivePolicy.ShareFolderFileExtensions;
            // Only this constructor and the copy constructor set RequestForFileUpload, so only
            // they give Equals a non-null value to compare on that side.
            this.RequestForFileUpload = drivePolicy.RequestForFileUpload;
        }

        /// <summary>
        /// Sets every property except RequestForFileUpload, which stays null. OTPFormats on the
        /// source must be non-null for ToList to succeed.
        /// </summary>
        public DrivePolicySettings(EsShare2.DrivePolicy drivePolicy)
        {
            this.ExternalSharing = drivePolicy.ExternalSharing;
            this.InternalSharing = drivePolicy.InternalSharing;
            this.DefaultShareDuration = drivePolicy.DefaultShareDuration;
            this.OTPRequired = drivePolicy.OTPRequired;
            this.ExpireRequired = drivePolicy.ExpireRequired;
            this.EnableSMS = drivePolicy.EnableSMS;
            this.DefaultShareFolderDuration = drivePolicy.DefaultShareFolderDuration;
            this.UploadRestrictionSize = drivePolicy.UploadRestrictionSize;
            this.UploadRestrictionTypes = drivePolicy.UploadRestrictionTypes;
            this.DesktopSync = drivePolicy.DesktopSync;
            this.ExternalShareDownloadAttempts = drivePolicy.ExternalShareDownloadAttempts;
            // Assigned directly because the source already uses the EsShare2 enum, so no mapping
            // like the EsStorage one is needed.
            this.Notifications = drivePolicy.Notifications;
            this.OTPFormats = drivePolicy.OTPFormats.ToList().ConvertAll(o => new Provision.OtpFormat(o));
            this.TrackChanges = drivePolicy.TrackChanges;
            this.UploadRequests = drivePolicy.UploadRequests;
            this.ShareFolder = drivePolicy.ShareFolder;
            this.ShareFolderExternal = drivePolicy.ShareFolderExternal;
            this.ShareFolderExpireRequired = drivePolicy.ShareFolderExpireRequired;
            this.ShareFolderAutoDeleteEnabled = drivePolicy.ShareFolderAutoDeleteEnabled;
            this.ShareFolderOTPRequired = drivePolicy.ShareFolderOTPRequired;
            this.ShareFolderFileSizeLimit = drivePolicy.ShareFolderFileSizeLimit;
            this.ShareFolderFileExtensionsWhiteList = drivePolicy.ShareFolderFileExtensionsWhiteList;
            this.ShareFolderFileExtensions = drivePolicy.ShareFolderFileExtensions;
        }

        /// <summary>
        /// Copies all 24 properties of another instance. The argument and its OTPFormats must both
        /// be non-null, or this throws NullReferenceException. OTPFormats gets a new list of new
        /// items, while RequestForFileUpload is assigned as it is rather than rebuilt.
        /// </summary>
        public DrivePolicySettings(DrivePolicySettings policySettings)
        {
            this.ExternalSharing = policySettings.ExternalSharing;
            this.InternalSharing = policySettings.InternalSharing;
            this.DefaultShareDuration = policySettings.DefaultShareDuration;
            this.OTPRequired = policySettings.OTPRequired;
            this.ExpireRequired = policySettings.ExpireRequired;
            this.EnableSMS = policySettings.EnableSMS;
            this.ShareFolder = policySettings.ShareFolder;
            this.ShareFolderExpireRequired = policySettings.ShareFolderExpireRequired;
            this.DefaultShareFolderDuration = policySettings.DefaultShareFolderDuration;
            this.UploadRestrictionSize = policySettings.UploadRestrictionSize;
            this.UploadRestrictionTypes = policySettings.UploadRestrictionTypes;
            this.DesktopSync = policySettings.DesktopSync;
            this.ExternalShareDownloadAttempts = policySettings.ExternalShareDownloadAttempts;
            this.Notifications = policySettings.Notifications;
            this.OTPFormats = policySettings.OTPFormats.ConvertAll(o => new Provision.OtpFormat(o));
            this.TrackChanges = policySettings.TrackChanges;
            this.ShareFolderAutoDeleteEnabled = policySettings.ShareFolderAutoDeleteEnabled;
            this.UploadRequests = policySettings.UploadRequests;
            this.ShareFolderExternal = policySettings.ShareFolderExternal;
            this.ShareFolderOTPRequired = policySettings.ShareFolderOTPRequired;
            this.ShareFolderFileSizeLimit = policySettings.ShareFolderFileSizeLimit;
            this.ShareFolderFileExtensionsWhiteList = policySettings.ShareFolderFileExtensionsWhiteList;
            this.ShareFolderFileExtensions = policySettings.ShareFolderFileExtensions;
            this.RequestForFileUpload = policySettings.RequestForFileUpload;
        }

        /// <summary>
        /// Two instances are equal when all 24 properties match. Strings compare with ==, which is
        /// ordinal and case-sensitive, so "exe" in one UploadRestrictionTypes and "EXE" in the
        /// other make the instances unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DrivePolicySettings other)
            {
                // RequestForFileUpload matches when both sides hold the same reference, which
                // includes both being null, or when this side's Equals returns true. When only
                // this side is null, the result is false. OTPFormats also counts as equal on the
                // same reference; otherwise IsOtpFormatsEquals decides.
                if (this.ExternalSharing == other.ExternalSharing
                    && this.InternalSharing == other.InternalSharing
                    && this.DefaultShareDuration == other.DefaultShareDuration
                    && this.OTPRequired == other.OTPRequired
                    && this.ExpireRequired == other.ExpireRequired
                    && this.EnableSMS == other.EnableSMS
                    && this.ShareFolder == other.ShareFolder
                    && this.ShareFolderExpireRequired == other.ShareFolderExpireRequired
                    && this.DefaultShareFolderDuration == other.DefaultShareFolderDuration
                    && this.UploadRestrictionSize == other.UploadRestrictionSize
                    && this.UploadRestrictionTypes == other.UploadRestrictionTypes
                    && this.DesktopSync == other.DesktopSync
                    && this.ExternalShareDownloadAttempts == other.ExternalShareDownloadAttempts
                    && this.Notifications == other.Notifications
                    && this.ShareFolderAutoDeleteEnabled == other.ShareFolderAutoDeleteEnabled
                    && this.UploadRequests == other.UploadRequests
                    && this.TrackChanges == other.TrackChanges
                    && this.ShareFolderExternal == other.ShareFolderExternal
                    && this.ShareFolderOTPRequired == other.ShareFolderOTPRequired
                    && this.ShareFolderFileSizeLimit == other.ShareFolderFileSizeLimit
                    && this.ShareFolderFileExtensionsWhiteList == other.ShareFolderFileExtensionsWhiteList
                    && this.ShareFolderFileExtensions == other.ShareFolderFileExtensions
                    && (this.RequestForFileUpload == other.RequestForFileUpload || this.RequestForFileUpload?.Equals(other.RequestForFileUpload) == true)
                    && (this.OTPFormats == other.OTPFormats || Provision.RequestForFileUpload.IsOtpFormatsEquals(this.OTPFormats, other.OTPFormats)))
                {
                    return true;
                }
                return false;
            }
            // Any argument that is not a DrivePolicySettings, including null, reaches
            // object.Equals, which returns false because the argument cannot be the same reference
            // as this instance.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
