/*
 * Models one provisioned storage drive and converts it to StorageInfo or StorageSettings. A copy
 * constructor backs Clone, and a second constructor builds one from a Storage_v0, leaving the
 * fields that type lacks at their defaults. In both constructors, credentials are copied only when
 * AlterAuth is set, and sync intervals only when they are positive.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Provision_v0;
using DorviVio.Windows.Common.Soap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Storage_v0 = DorviVio.Windows.Common.Provision_v0.Storage_v0;

namespace DorviVio.Windows.Common.Provision
{
    public class Storage
    {
        public int Id;
        public Guid DriveId;
        public StorageType Type;
        public string Name;
        public string Path;
        public bool AlterAuth;
        public SyncInterval SyncInterval;
        public string Username;
        public string Password;
        public bool CheckOutSupported;
        public DrivePolicy DrivePolicy { get; set; }
        public bool VersioningSupported;
        public bool RecycleBinSupported;
        public bool CanShare;
        public StorageAccess Access;
        /// <summary>
        /// May be null; both conversions treat a null list as no download and no edit permission.
        /// </summary>
        public List<StoragePermissionType> Permissions { get; set; }
        public bool UserPersonal;
        public bool UserBackup;
        public UserStorageProperties UserStorageProperties { get; set; }
        public int StorageSpaceId;
        public bool BackgroundOperationsRequired;
        public bool DeltaSyncSupported;
        public int DeltaSyncSizeLimit;
        public StorageProperties StorageProperties { get; set; }


        /// <summary>
        /// DrivePolicy is created here so a new object never has a null one; ToStorageConfig passes
        /// it to DrivePolicySettings without a check.
        /// </summary>
        public Storage()
        {
            DrivePolicy = new DrivePolicy();
        }

        /// <summary>
        /// Copy constructor: value fields are copied directly, but Permissions is shared by
        /// reference, so list changes show in both objects. DrivePolicy, UserStorageProperties and
        /// StorageProperties are rebuilt through their own constructors.
        /// </summary>
        public Storage(Storage storage)
        {
            Id = storage.Id;
            DriveId = storage.DriveId;
            Type = storage.Type;
            Name = storage.Name;
            Path = storage.Path;
            CheckOutSupported = storage.CheckOutSupported;
            VersioningSupported = storage.VersioningSupported;
            RecycleBinSupported = storage.RecycleBinSupported;
            CanShare = storage.CanShare;
            AlterAuth = storage.AlterAuth;
            Access = storage.Access;
            Permissions = storage.Permissions;
            UserPersonal = storage.UserPersonal;
            UserBackup = storage.UserBackup;
            StorageSpaceId = storage.StorageSpaceId;
            BackgroundOperationsRequired = storage.BackgroundOperationsRequired;
            DeltaSyncSupported = storage.DeltaSyncSupported;
            DeltaSyncSizeLimit = storage.DeltaSyncSizeLimit;
            // Username and Password are taken only when AlterAuth is true; otherwise the copy
            // leaves both null.
            if (AlterAuth)
            {
                Username = storage.Username;
                Password = storage.Password;
            }
            // A SyncInterval is created only if the source has one, and each value is taken only
            // if it is above zero. For example, Desktop 15 and Mobile -1 become Desktop 15 and
            // Mobile 0.
            if (storage.SyncInterval != null)
            {
                SyncInterval = new SyncInterval();
                if (storage.SyncInterval.Desktop > 0)
                    SyncInterval.Desktop = storage.SyncInterval.Desktop;
                if (storage.SyncInterval.Mobile > 0)
                    SyncInterval.Mobile = storage.SyncInterval.Mobile;
            }
            // A missing DrivePolicy becomes an empty one, while a missing UserStorageProperties or
            // StorageProperties stays null.
            DrivePolicy = storage.DrivePolicy != null ? new DrivePolicy(storage.DrivePolicy) : new DrivePolicy();
            UserStorageProperties = storage.UserStorageProperties != null ? new UserStorageProperties(storage.UserStorageProperties) : null;
            StorageProperties = storage.StorageProperties != null ? new StorageProperties(storage.StorageProperties) : null;
        }

        /// <summary>
        /// When built from a Storage_v0, DriveId stays Guid.Empty, Permissions is null, UserBackup,
        /// BackgroundOperationsRequired and DeltaSyncSupported stay false, and DeltaSyncSizeLimit
        /// is 0. Both property objects stay null, so both conversions report download and web edit
        /// as not allowed.
        /// </summary>
        public Storage(Storage_v0 storage)
        {
            Id = storage.Id;
            Type = storage.Type;
            Name = storage.Name;
            Path = storage.Path;
            CheckOutSupported = storage.CheckOutSupported;
            VersioningSupported = storage.VersioningSupported;
            RecycleBinSupported = storage.RecycleBinSupported;
            CanShare = storage.CanShare;
            AlterAuth = storage.AlterAuth;
            Access = storage.Access;
            Permissions = null;
            UserPersonal = storage.UserPersonal;
            StorageSpaceId = storage.StorageSpaceId;
            if (AlterAuth)
            {
                Username = storage.Username;
                Password = storage.Password;
            }
            if (storage.SyncInterval != null)
            {
                SyncInterval = new SyncInterval();
                if (storage.SyncInterval.Desktop > 0)
                    SyncInterval.Desktop = storage.SyncInterval.Desktop;
                if (storage.SyncInterval.Mobile > 0)
                    SyncInterval.Mobile = storage.SyncInterval.Mobile;
            }
            DrivePolicy = new DrivePolicy();
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone shares the Permissions list with the
        /// original.
        /// </summary>
        public Storage Clone()
        {
            return new Storage(this);
        }

        /// <summary>
        /// Builds a NetworkCredential from Username and Password even when AlterAuth is false, and
        /// then both may be null. UserStorageProperties goes to its constructor without a null
        /// check, while a null StorageProperties maps to null.
        /// </summary>
        public StorageInfo ToStorageInfo()
        {
            return new StorageInfo
            {
                Id = Id,
                DriveId = DriveId,
                Name = Name,
                Url = Path,
                Type = Type,
                IsAlterAuth = AlterAuth,
                Credentials = new NetworkCredential(Username, Password),
                Access = Access,
                IsAllowDownload = Permissions?.Contains(StoragePermissionType.Download) ?? false,
                IsAllowWebEdit = Permissions?.Contains(StoragePermissionType.Edit) ?? false,
                IsUserPersonal = UserPersonal,
                StorageSpaceId = StorageSpaceId,
                IsBackgroundOperationsRequired = BackgroundOperationsRequired,
                UserStorageProperties = new UserStorageProperties(UserStorageProperties),
                StorageProperties = StorageProperties != null ? new StorageProperties(StorageProperties) : null
            };
        }

        /// <summary>
        /// Produces the settings form, marked Provisioned and not shared, with RemoteName equal to
        /// Name. It then adjusts Url so it ends with the path separator and, for S3, Azure and Ali,
        /// starts with a type prefix.
        /// </summary>
        public StorageSettings ToStorageConfig()
        {
            var storage = new StorageSettings
            {
                Id = Id,
                DriveId = DriveId,
                Name = Name,
                Url = Path,
                StorageType = Type,
                UseAlterAuth = AlterAuth,
                UserName = Username,
                Password = Password,
                CheckOutSupported = CheckOutSupported,
                VersioningSupported = VersioningSupported,
                RecycleBinSupported = RecycleBinSupported,
                Access = Access,
                IsAllowDownload = Permissions?.Contains(StoragePermissionType.Download) ?? false,
                IsAllowWebEdit = Permissions?.Contains(StoragePermissionType.Edit) ?? false,
                IsShared = false,
                SharedStorageOwner = null,
                Provisioned = true,
                RemoteName = Name,
                IsUserPersonal = UserPersonal,
                IsUserBackup = UserBackup,
                StorageSpaceId = StorageSpaceId,
                IsBackgroundOperationsRequired = BackgroundOperationsRequired,
                IsDeltaSyncSupported = DeltaSyncSupported,
                DeltaSyncSizeLimit = DeltaSyncSizeLimit,
                PolicySettings = new DrivePolicySettings(DrivePolicy),
                UserStorageProperties = new UserStorageProperties(UserStorageProperties),
                StorageProperties = StorageProperties != null ? new StorageProperties(StorageProperties) : null,
            };

            // With no Path but a non-empty DriveId, Url becomes the id's text followed by "://",
            // so an id shown as <guid> gives "<guid>://".
            if (string.IsNullOrEmpty(storage.Url) && storage.DriveId != Guid.Empty)
                storage.Url = storage.DriveId + "://";
            // PathSeparator comes from StorageSettings; the check stops the separator being
            // doubled when Url already ends with it.
            if (!storage.Url.EndsWith(storage.PathSeparator))
                storage.Url += storage.PathSeparator;

            //adding prefix to storageUrl field for S3/Azure/Ali type storages
            switch (storage.StorageType)
            {
                // The prefix test ignores case, so a Url already starting with "S3:" is left
                // alone; otherwise "s3:" is prepended, and "bucket/" becomes "s3:bucket/".
                case StorageType.S3:
                    if (!storage.Url.StartsWith("s3:", StringComparison.InvariantCultureIgnoreCase))
                        storage.Url = storage.Url.Insert(0, "s3:");
                    break;
                case StorageType.Azure:
                    if (!storage.Url.StartsWith("azure:", StringComparison.InvariantCultureIgnoreCase))
                        storage.Url = storage.Url.Insert(0, "azure:");
                    break;
                case StorageType.Ali:
                    if (!storage.Url.StartsWith("ali:", StringComparison.InvariantCultureIgnoreCase))
                        storage.Url = storage.Url.Insert(0, "ali:");
                    break;
                // SP, CIFS and all other types keep Url unchanged apart from the trailing
                // separator.
                case StorageType.SP:
                    break;
                case StorageType.CIFS:
                    break;
                default:
                    break;
            }

            return storage;
        }
    }
}
