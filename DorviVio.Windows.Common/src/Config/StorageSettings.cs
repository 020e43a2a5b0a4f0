/*
 * Describes one storage a user can reach: its URL, credentials, capabilities and policy, plus the
 * mapping between drive-relative paths and server paths. A drive-relative path starts with the
 * storage Name and a backslash. A server path starts with Url and uses a backslash for CIFS
 * storages and a slash for other types. GetServerPath and GetLocalRelativePath convert between the
 * two forms. ToStorageInfo and ToStorageChangeInfo build transfer objects from the same fields and
 * create new nested policy and property objects. IsCifs and IsSharepoint are read through a
 * freshly built StorageInfo.
 */
using DorviVio.Windows.Common.Provision;
using System;
using System.Net;
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.Config
{
    public class StorageSettings
    {
        /// <summary>
        /// Backing value for RemoteName; null or empty means Name is used instead.
        /// </summary>
        private string fRemoteName;

        /// <summary>
        /// Starts as an empty object rather than null.
        /// </summary>
        public UserStorageProperties UserStorageProperties { get; set; } = new UserStorageProperties();

        public int Id { get; set; }
        public Guid DriveId { get; set; }
        public Guid? ShareGuid { get; set; }
        public bool UseAlterAuth { get; set; }
        public string Url { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string RemoteName
        {
            // A null or empty remote name falls back to Name, so Name "Docs" with no remote name
            // reads as "Docs".
            get
            {
                if (!string.IsNullOrEmpty(fRemoteName))
                {
                    return fRemoteName;
                }

                return Name;
            }
            set
            {
                fRemoteName = value;
            }
        }
        public bool IsValid { get; set; }
        public StorageType StorageType { get; set; }
        public string ExternalGuid { get; set; }
        public bool Provisioned { get; set; }
        public bool CheckOutSupported { get; set; }
        public bool VersioningSupported { get; set; }
        public bool RecycleBinSupported { get; set; }
        public StorageAccess Access { get; set; }
        public bool IsAllowDownload { get; set; }
        public bool IsAllowWebEdit { get; set; }
        public bool IsShared { get; set; }
        public string SharedStorageOwner { get; set; }
        public bool IsUserPersonal { get; set; }
        public bool IsUserBackup { get; set; }
        public int StorageSpaceId { get; set; }
        public bool IsBackgroundOperationsRequired { get; set; }
        public bool IsDeltaSyncSupported { get; set; }
        public int DeltaSyncSizeLimit { get; set; }
        public DrivePolicySettings PolicySettings { get; set; }
        public StorageProperties StorageProperties { get; set; }

        public bool IsCifs
        {
            // Builds a whole StorageInfo, including its new nested objects, on every read just to
            // check the type.
            get { return ToStorageInfo().IsCifs; }
        }

        public bool IsSharepoint
        {
            get { return ToStorageInfo().IsSharepoint; }
        }

        public string PathSeparator
        {
            // A backslash for CIFS storages and a slash for every other type.
            get { return IsCifs ? "\\" : "/"; }
        }

        /// <summary>
        /// Get server path for given relative path.
        /// </summary>
        public string GetServerPath(string relPath, bool isTrimTrailingSeparator = false)
        {
            // Starts from Url; any relPath that does not begin with Name plus a backslash,
            // including Name alone, returns Url unchanged.
            string ret = Url;
            string pSep = PathSeparator;

            if (relPath.StartsWith(Name + "\\")) // Include the storage category/catalogue name in the path
            {
                if ((!ret.EndsWith(pSep)))
                {
                    ret += pSep;
                }
                // Swapping backslashes for slashes keeps the string length, so cutting Name.Length
                // + 1 characters still removes exactly the name and its separator.
                ret += ((IsCifs) ? relPath : relPath.Replace("\\", "/")).Substring(Name.Length + 1);
            }

            if (ret.EndsWith(pSep) && isTrimTrailingSeparator)
            {
                ret = ret.Substring(0, ret.Length - (pSep.Length));
            }

            return ret;
        }

        /// <summary>
        /// Get drive relative path for given server path.
        /// </summary>
        public string GetLocalRelativePath(string serverPath)
        {
            string separator = PathSeparator;
            // A path outside this storage's Url is returned unchanged; the prefix test is
            // case-sensitive.
            if (!serverPath.StartsWith(Url))
                return serverPath;

            string relPath = serverPath.Substring(Url.Length);
            if (relPath.StartsWith(separator))
            {
                relPath = relPath.Substring(separator.Length);
            }
            if (!IsCifs)
            {
                relPath = relPath.Replace("/", "\\");
            }

            return Name + "\\" + relPath;
        }

        public override string ToString()
        {
            // The placeholder numbers follow the argument list below, not their order in the text.
            // A null UserStorageProperties prints blanks for its four values.
            return string.Format("Name - {2} (RemoteName - {3}), {4}: {5}, Id - {0}, " +
                "IsShared - {1}, ShareGuid - {6}, SharedStorageOwner - {7}, UseAlterAuth - {8}, " +
                "IsCheckOutSupported - {9}, IsVersioningSupported - {10}, IsRecycleBinSupported - {11}, " +
                    "IsUserPersonal - {12}, StorageSpaceId - {13}, Access - {14}, " +
                    "IsBackgroundOperationsRequired - {15}, IsDeltaSyncSupported - {16}, " +
                    "DeltaSyncSizeLimit - {17}, IsUserBackup - {18} " +

                "UserStorageProperties (IsPinned - {19}, IsHidden - {20}, Order - {21}, " +
                    "CategoryId - {22})"
                ,
                Id, IsShared, Name, RemoteName, StorageType, Url, ShareGuid, SharedStorageOwner, UseAlterAuth,
                CheckOutSupported, VersioningSupported, RecycleBinSupported, IsUserPersonal, StorageSpaceId, Access,
                IsBackgroundOperationsRequired, IsDeltaSyncSupported, DeltaSyncSizeLimit, IsUserBackup,
                UserStorageProperties?.IsPinned, UserStorageProperties?.IsHidden, UserStorageProperties?.OrderValue,
                UserStorageProperties?.CategoryId
                );
        }

        /// <summary>
        /// Copies the plain fields and wraps UserName and Password in a NetworkCredential. The
        /// result gets new PolicySettings and UserStorageProperties objects from their copy
        /// constructors, and a new StorageProperties only when one is present.
        /// </summary>
        public StorageInfo ToStorageInfo()
        {
            return new StorageInfo
            {
                Id = Id,
                DriveId = DriveId,
                ShareGuid = ShareGuid,
                Name = Name,
                RemoteName = RemoteName,
                Url = Url,
                Type = StorageType,
                IsAlterAuth = UseAlterAuth,
                Credentials = new NetworkCredential(UserName, Password),
                Access = Access,
                IsAllowDownload = IsAllowDownload,
                IsAllowWebEdit = IsAllowWebEdit,
                IsVersionsSupported = VersioningSupported,
                IsCheckOutSupported = CheckOutSupported,
                IsRecycleBinSupported = RecycleBinSupported,
                IsShared = IsShared,
                SharedStorageOwner = SharedStorageOwner,
                IsUserPersonal = IsUserPersonal,
                IsUserBackup = IsUserBackup,
                StorageSpaceId = StorageSpaceId,
                IsBackgroundOperationsRequired = IsBackgroundOperationsRequired,
                IsDeltaSyncSupported = IsDeltaSyncSupported,
                DeltaSyncSizeLimit = DeltaSyncSizeLimit,
                PolicySettings = new DrivePolicySettings(PolicySettings),
                UserStorageProperties = new UserStorageProperties(UserStorageProperties),
                StorageProperties = StorageProperties != null ? new StorageProperties(StorageProperties) : null
            };
        }

        /// <summary>
        /// Builds the change record for the given action. NewSiteName takes RemoteName, OldSiteName
        /// takes the caller's value, and the credentials go across as plain UserName and Password.
        /// Provisioned is included here, while ToStorageInfo leaves it out.
        /// </summary>
        public StorageChangeInfo ToStorageChangeInfo(StorageChangeAction action = StorageChangeAction.None, string oldSiteName = null)
        {
            return new StorageChangeInfo
            {
                Action = action,
                Id = Id,
                DriveId = DriveId,
                ShareGuid = ShareGuid,
                NewSiteName = RemoteName,
                OldSiteName = oldSiteName,
                Url = Url,
                StorageType = StorageType,
                UseAlterAuth = UseAlterAuth,
                UserName = UserName,
                Password = Password,
                IsProvisioned = Provisioned,
                IsCheckOutSupported = CheckOutSupported,
                IsVersioningSupported = VersioningSupported,
                IsRecycleBinSupported = RecycleBinSupported,
                Access = Access,
                IsAllowDownload = IsAllowDownload,
                IsAllowWebEdit = IsAllowWebEdit,
                IsShared = IsShared,
                SharedStorageOwner = SharedStorageOwner,
                IsUserPersonal = IsUserPersonal,
                IsUserBackup = IsUserBackup,
                StorageSpaceId = StorageSpaceId,
                IsBackgroundOperationsRequired = IsBackgroundOperationsRequired,
                IsDeltaSyncSupported = IsDeltaSyncSupported,
                DeltaSyncSizeLimit = DeltaSyncSizeLimit,
                PolicySettings = new DrivePolicySettings(PolicySettings),
                UserStorageProperties = new UserStorageProperties(UserStorageProperties),
                StorageProperties = StorageProperties != null ? new StorageProperties(StorageProperties) : null
            };
        }
    }

    /// <summary>
    /// Part-size limits and upload capabilities for a storage type.
    /// </summary>
    public class StorageProperties
    {
        public StorageType StorageType { get; set; }
        public long MinPartSize { get; set; }
        public long MaxPartSize { get; set; }
        public bool IsSupportPartialUpload { get; set; }
        public long DefaultPartSize { get; set; }
        public bool IsDeltaSyncSupported { get; set; }

        public StorageProperties()
        {
        }

        /// <summary>
        /// Copy constructor; props must not be null.
        /// </summary>
        public StorageProperties(StorageProperties props)
        {
            StorageType = props.StorageType;
            MinPartSize = props.MinPartSize;
            MaxPartSize = props.MaxPartSize;
            IsSupportPartialUpload = props.IsSupportPartialUpload;
            DefaultPartSize = props.DefaultPartSize;
            IsDeltaSyncSupported = props.IsDeltaSyncSupported;
        }

        /// <summary>
        /// Two instances are equal when all six properties match; anything else, including null,
        /// compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is StorageProperties o)
            {
                return IsDeltaSyncSupported == o.IsDeltaSyncSupported &&
                       IsSupportPartialUpload == o.IsSupportPartialUpload &&
                       MaxPartSize == o.MaxPartSize &&
                       MinPartSize == o.MinPartSize &&
                       DefaultPartSize == o.DefaultPartSize &&
                       StorageType == o.StorageType;
            }

            return base.Equals(obj);
        }
    }
}
