/*
 * Holds the description of one storage drive: its identity, type, credentials, access level,
 * feature flags and nested property objects. Computed properties turn Type and Access into checks
 * such as IsCifs, IsCanWrite and PathSeparator. Clone, ToStorageConfig and ToStorageChangeInfo
 * copy the fields into a new StorageInfo, StorageSettings or StorageChangeInfo. These build fresh
 * nested property objects through their copy constructors instead of sharing them. Equals compares
 * identity, type, access and feature fields, while GetHashCode uses only Id and DriveId.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Provision;
using System;
using System.Net;

namespace DorviVio.Windows.Common.Soap
{
    public class StorageInfo : ICloneable
    {
        /// <summary>
        /// Raw stored value; the IsAllowDownload getter also returns true whenever Access is
        /// NotApplicable.
        /// </summary>
        private bool fIsAllowDownload;
        private bool fIsAllowWebEdit;
        /// <summary>
        /// Starts as an empty-credential object, and the Credentials setter swaps null for another
        /// empty one, so Credentials never returns null.
        /// </summary>
        private NetworkCredential fCredentials = new NetworkCredential("", "");

        public int Id { get; set; }

        public Guid DriveId { get; set; }

        public Guid? ShareGuid { get; set; }

        public Guid? Token { get; set; }

        public String Name { get; set; }

        public String RemoteName { get; set; }

        public String Url { get; set; }

        public StorageType Type { get; set; }

        public bool IsProvisioned { get; set; }

        /// <summary>
        /// Drives IsViewer, IsCanRead, IsCanWrite and IsCanDelete, and overrides the download and
        /// web-edit flags when it is NotApplicable.
        /// </summary>
        public StorageAccess Access { get; set; }

        public bool IsAllowDownload 
        {
            get
            {
                // With Access NotApplicable and the field false, this still returns true, so
                // setting false has no visible effect until Access changes.
                return fIsAllowDownload || Access == StorageAccess.NotApplicable;
            }
            set
            {
                fIsAllowDownload = value;
            }
        }

        public bool IsAllowWebEdit 
        {
            get
            {
                // Same rule as IsAllowDownload: NotApplicable access forces true regardless of the
                // stored field.
                return fIsAllowWebEdit || Access == StorageAccess.NotApplicable;
            }
            set
            {
                fIsAllowWebEdit = value;
            }
        }

        public bool IsVersionsSupported { get; set; }

        public bool IsCheckOutSupported { get; set; }

        public bool IsRecycleBinSupported { get; set; }

        public bool IsShared { get; set; }

        public String SharedStorageOwner { get; set; }
        
        public NetworkCredential Credentials
        {
            get
            {
                return fCredentials;
            }
            set
            {
                // Null becomes an empty NetworkCredential, which lets callers read UserName and
                // Password without a null check.
                fCredentials = (value == null) ? new NetworkCredential("", "") : value;
            }
        }

        public bool IsAlterAuth { get; set; }

        public StorageLoginStatus LoginStatus { get; set; }

        public bool BlockLogin { get; set; }

        public bool IsUserPersonal { get; set; }

        public bool IsUserBackup { get; set; }

        public int StorageSpaceId { get; set; }

        public bool IsBackgroundOperationsRequired { get; set; }

        public bool IsDeltaSyncSupported { get; set; }

        public int DeltaSyncSizeLimit { get; set; }

        /// <summary>
        /// Store the folder level properties in the nested object
        /// </summary>
        public UserStorageProperties UserStorageProperties { get; set; }

        /// <summary>
        /// Store the drive level admin policy settings.
        /// </summary>
        public DrivePolicySettings PolicySettings { get; set; }

        public StorageProperties StorageProperties { get; set; }

        /// <summary>
        /// Credentials goes through the setter, replacing the field initializer's object with a new
        /// empty one; LoginStatus starts as Unknown until a login attempt sets it.
        /// </summary>
        public StorageInfo()
        {
            this.Token = null;
            this.Credentials = new NetworkCredential("", "");
            this.LoginStatus = StorageLoginStatus.Unknown;
            this.BlockLogin = false;
        }

        /// <summary>
        /// LocalDrive counts as CIFS here, so local drives also get the backslash separator below.
        /// </summary>
        public bool IsCifs => (Type == StorageType.CIFS || Type == StorageType.LocalDrive);

        public bool IsSharepoint => (Type == StorageType.SP || Type == StorageType.O365);

        /// <summary>
        /// Backslash for CIFS and local drives; every other type, SharePoint included, uses a
        /// forward slash.
        /// </summary>
        public string PathSeparator => IsCifs ? "\\" : "/";

        public bool IsViewer => Access == StorageAccess.Viewer;

        /// <summary>
        /// Viewer access is not in this list, so a Viewer gets false here even though IsViewer is
        /// true.
        /// </summary>
        public bool IsCanRead => Access == StorageAccess.Reader || Access == StorageAccess.Contributor || Access == StorageAccess.Author || Access == StorageAccess.Owner || Access == StorageAccess.NotApplicable;

        /// <summary>
        /// Same as IsCanRead minus Reader.
        /// </summary>
        public bool IsCanWrite => Access == StorageAccess.Contributor || Access == StorageAccess.Author || Access == StorageAccess.Owner || Access == StorageAccess.NotApplicable;

        /// <summary>
        /// Narrowest check: only Author, Owner or NotApplicable may delete.
        /// </summary>
        public bool IsCanDelete => Access == StorageAccess.Author || Access == StorageAccess.Owner || Access == StorageAccess.NotApplicable;

        public String GetDriveId()
        {
            // Falls back to the integer Id when no DriveId GUID is set; for example, DriveId empty
            // and Id 42 gives "42", otherwise the GUID in its default string form.
            return (DriveId == Guid.Empty) ? Id.ToString() : DriveId.ToString();
        }

        /// <summary>
        /// Only code in this assembly can set it; Clone carries it over to the copy.
        /// </summary>
        public string LoginErrorMessage { get; internal set; }

        /// <summary>
        /// Credentials get a new NetworkCredential object with the same user name and password, so
        /// changing the copy's credentials leaves the original untouched. IsAllowDownload and
        /// IsAllowWebEdit are read through their getters, so the copy stores the effective value.
        /// With Access NotApplicable, the copy's fields become true. StorageProperties stays null
        /// when it is null; the other two nested objects are always passed to their copy
        /// constructors.
        /// </summary>
        public object Clone()
        {
            return new StorageInfo
            {
                Id = this.Id,
                DriveId = this.DriveId,
                ShareGuid = this.ShareGuid,
                Name = this.Name,
                RemoteName = this.RemoteName,
                Url = this.Url,
                Type = this.Type,
                Credentials = new NetworkCredential(this.Credentials.UserName, this.Credentials.Password),
                IsAlterAuth = this.IsAlterAuth,
                LoginStatus = this.LoginStatus,
                BlockLogin = this.BlockLogin,
                IsProvisioned = this.IsProvisioned,
                LoginErrorMessage = this.LoginErrorMessage,
                Access = this.Access,
                IsAllowDownload = this.IsAllowDownload,
                IsAllowWebEdit = this.IsAllowWebEdit,
                IsShared = this.IsShared,
                SharedStorageOwner = this.SharedStorageOwner,
                IsVersionsSupported=this.IsVersionsSupported,
                IsCheckOutSupported=this.IsCheckOutSupported,
                IsRecycleBinSupported=this.IsRecycleBinSupported,
                IsUserPersonal = this.IsUserPersonal,
                IsUserBackup = this.IsUserBackup,
                StorageSpaceId=this.StorageSpaceId,
                IsBackgroundOperationsRequired =this.IsBackgroundOperationsRequired,
                IsDeltaSyncSupported=this.IsDeltaSyncSupported,
                DeltaSyncSizeLimit=this.DeltaSyncSizeLimit,
                PolicySettings = new DrivePolicySettings(this.PolicySettings),
                UserStorageProperties=new UserStorageProperties(this.UserStorageProperties),
                StorageProperties=this.StorageProperties != null ? new StorageProperties(this.StorageProperties) : null
            };
        }

        /// <summary>
        /// User name and password are written only when IsAlterAuth is set; otherwise both become
        /// empty strings. Login state (LoginStatus, BlockLogin, LoginErrorMessage) is not part of
        /// the settings.
        /// </summary>
        public StorageSettings ToStorageConfig()
        {
            return new StorageSettings
            {
                Id = this.Id,
                DriveId = this.DriveId,
                ShareGuid = this.ShareGuid,
                Name = this.Name,
                RemoteName = this.RemoteName,
                Url = this.Url,
                StorageType = this.Type,
                UseAlterAuth = this.IsAlterAuth,
                UserName = (this.IsAlterAuth && this.Credentials != null) ? this.Credentials.UserName : "",
                Password = (this.IsAlterAuth && this.Credentials != null) ? this.Credentials.Password : "",
                Provisioned = this.IsProvisioned,
                Access = this.Access,
                IsAllowDownload = this.IsAllowDownload,
                IsAllowWebEdit = this.IsAllowWebEdit,
                VersioningSupported=this.IsVersionsSupported,
                CheckOutSupported=this.IsCheckOutSupported,
                RecycleBinSupported=this.IsRecycleBinSupported,
                IsShared = this.IsShared,
                SharedStorageOwner = this.SharedStorageOwner,
                IsUserPersonal = this.IsUserPersonal,
                IsUserBackup = this.IsUserBackup,
                StorageSpaceId=this.StorageSpaceId,
                IsBackgroundOperationsRequired=this.IsBackgroundOperationsRequired,
                IsDeltaSyncSupported =this.IsDeltaSyncSupported,
                DeltaSyncSizeLimit=this.DeltaSyncSizeLimit,
                PolicySettings = new DrivePolicySettings(this.PolicySettings),
                UserStorageProperties=new UserStorageProperties(this.UserStorageProperties),
                StorageProperties=this.StorageProperties != null ? new StorageProperties(this.StorageProperties) : null
            };
        }

        /// <summary>
        /// Name goes into NewSiteName, and the caller supplies the previous name in oldSiteName,
        /// which stays null by default. Unlike ToStorageConfig, credentials are copied whether or
        /// not IsAlterAuth is set.
        /// </summary>
        public StorageChangeInfo ToStorageChangeInfo(StorageChangeAction action = StorageChangeAction.None, string oldSiteName = null)
        {
            return new StorageChangeInfo
            {
                Action = action,
                Id = this.Id,
                DriveId = this.DriveId,
                ShareGuid = this.ShareGuid,
                NewSiteName = this.Name,
                OldSiteName = oldSiteName,
                Url = this.Url,
                StorageType = this.Type,
                UseAlterAuth = this.IsAlterAuth,
                UserName = this.Credentials?.UserName,
                Password = this.Credentials?.Password,
                IsProvisioned = this.IsProvisioned,
                IsCheckOutSupported = this.IsCheckOutSupported,
                IsVersioningSupported = this.IsVersionsSupported,
                IsRecycleBinSupported = this.IsRecycleBinSupported,
                Access = this.Access,
                IsAllowDownload = this.IsAllowDownload,
                IsAllowWebEdit = this.IsAllowWebEdit,
                IsShared = this.IsShared,
                SharedStorageOwner = this.SharedStorageOwner,
                IsUserPersonal = this.IsUserPersonal,
                IsUserBackup = this.IsUserBackup,
                StorageSpaceId = this.StorageSpaceId,
                IsBackgroundOperationsRequired = this.IsBackgroundOperationsRequired,
                IsDeltaSyncSupported = this.IsDeltaSyncSupported,
                DeltaSyncSizeLimit = this.DeltaSyncSizeLimit,
                PolicySettings = new DrivePolicySettings(this.PolicySettings),
                UserStorageProperties = new UserStorageProperties(this.UserStorageProperties),
                StorageProperties = this.StorageProperties != null ? new StorageProperties(this.StorageProperties) : null
            };
        }

        /// <summary>
        /// The limit is exclusive: with DeltaSyncSizeLimit 1000, a size of 1000 gives false and
        /// 1001 gives true. When delta sync is unsupported the result is always false, whatever the
        /// size.
        /// </summary>
        public bool CheckDeltaSyncApplicable(long size)
        {
            if (this.IsDeltaSyncSupported && size > this.DeltaSyncSizeLimit)
                return true;

            return false;
        }

        public override string ToString()
        {
            // Produces "Name - Type: Url", with Type shown by its enum name.
            return string.Format("{0} - {1}: {2}", this.Name, this.Type, this.Url);
        }

        public override bool Equals(object obj)
        {
            // A null or non-StorageInfo argument falls through to object.Equals, which compares
            // references, so the result is false.
            StorageInfo other = obj as StorageInfo;
            if (other == null) return base.Equals(obj);

            // ShareGuid matters only for shared drives. IsShared is compared first, so both sides
            // are then shared. Credentials, Token, login state and IsAlterAuth are not compared,
            // so two entries differing only in password are equal. Nested objects go through
            // object.Equals, which treats two nulls as equal.
            return
                this.Id == other.Id &&
                this.DriveId == other.DriveId &&
                this.Name == other.Name &&
                this.RemoteName == other.RemoteName &&
                this.Type == other.Type &&
                this.Url == other.Url &&
                this.IsUserBackup == other.IsUserBackup &&
                this.IsShared == other.IsShared &&
                !(this.IsShared && this.ShareGuid != other.ShareGuid) &&
                this.Access == other.Access &&
                this.IsAllowDownload == other.IsAllowDownload &&
                this.IsAllowWebEdit == other.IsAllowWebEdit &&
                this.IsRecycleBinSupported == other.IsRecycleBinSupported &&
                this.IsCheckOutSupported == other.IsCheckOutSupported &&
                this.IsVersionsSupported == other.IsVersionsSupported &&
                this.StorageSpaceId == other.StorageSpaceId &&
                this.IsUserPersonal == other.IsUserPersonal &&
                this.SharedStorageOwner == other.SharedStorageOwner &&
                this.IsBackgroundOperationsRequired == other.IsBackgroundOperationsRequired &&
                this.IsDeltaSyncSupported == other.IsDeltaSyncSupported &&
                this.DeltaSyncSizeLimit == other.DeltaSyncSizeLimit &&
                object.Equals(this.PolicySettings, other.PolicySettings) &&
                object.Equals(this.UserStorageProperties, other.UserStorageProperties) &&
                object.Equals(this.StorageProperties, other.StorageProperties);
        }

        public override int GetHashCode()
        {
            // Uses only Id and DriveId, which Equals also requires to match, so equal objects
            // always hash alike.
            return this.Id.GetHashCode() ^ this.DriveId.GetHashCode();
        }
    }
}
