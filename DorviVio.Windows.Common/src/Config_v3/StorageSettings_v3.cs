using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using System;
using System.Collections.Generic;
using System.Net;

namespace DorviVio.Windows.Common.Config_v3
{
    /// <summary>
    /// Storage entry in the format of config version 3. It is read only during upgrades and
    /// converted to StorageSettings.
    /// </summary>
    public class StorageSettings_v3
    {
        #region Properties

        /// <summary>
        /// Share page identifier.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Global identifier.
        /// </summary>
        public Guid? ShareGuid { get; set; }
        /// <summary>
        /// Alternate user login.
        /// </summary>
        public bool UseAlterAuth { get; set; }
        /// <summary>
        /// Share URL.
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// User login.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// User login password.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Local share name.
        /// </summary>
        public string Name { get; set; }
        private string fRemoteName;
        /// <summary>
        /// Remote Site name.
        /// </summary>
        public string RemoteName
        {
            // Falls back to the local name when no remote name is stored.
            get => string.IsNullOrEmpty(fRemoteName) ? Name : fRemoteName;
            set => fRemoteName = value;
        }
        /// <summary>
        /// Flag that indicates if the connection has been successful.
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// Type of site - CIFS or SharePoint.
        /// </summary>
        public StorageType StorageType { get; set; }
        /// <summary>
        /// External identifier.
        /// </summary>
        public string ExternalGuid { get; set; }
        /// <summary>
        /// Flag that specifies if site required provisioning.
        /// </summary>
        public bool Provisioned { get; set; }
        /// <summary>
        /// Flag that service supports check out operations.
        /// </summary>
        public bool CheckOutSupported { get; set; }
        /// <summary>
        /// Flag that service supports versioning.
        /// </summary>
        public bool VersioningSupported { get; set; }
        /// <summary>
        /// Flag that service supports recycling bin.
        /// </summary>
        public bool RecycleBinSupported { get; set; }
        /// <summary>
        /// Access level for the drive.
        /// </summary>
        public StorageAccess Access { get; set; }
        /// <summary>
        /// Flag that specifies if drive is shared
        /// </summary>
        public bool IsShared { get; set; }
        /// <summary>
        /// Name of the drive owner if drive is shared
        /// </summary>
        public string SharedStorageOwner { get; set; }
        /// <summary>
        /// Flag that specifies if storage is user personal
        /// </summary>
        public bool IsUserPersonal { get; set; }
        /// <summary>
        /// Flag that specifies if storage is user backup
        /// </summary>
        public bool IsUserBackup { get; set; }
        /// <summary>
        /// Drive Space.
        /// </summary>
        public int StorageSpaceId { get; set; }




        /// <summary>
        /// Shortcut to determine if it is a CIFS storage.
        /// </summary>
        public bool IsCifs => ToStorageInfo().IsCifs;

        /// <summary>
        /// Shortcut to determine if it is a Sharepoint storage.
        /// </summary>
        public bool IsSharepoint => ToStorageInfo().IsSharepoint;

        /// <summary>
        /// Returns the filePath separator.
        /// </summary>
        public string PathSeparator => IsCifs ? @"\" : "/";

        #endregion

        /// <summary>
        /// Constructs the server path given the relative path.
        /// </summary>
        /// <param name="relPath">Relative path of a file.</param>
        /// <returns>Returns mapped filePath.</returns>
        public string GetServerPath(string relPath)
        {
            var filePath = Url;

            var separator = PathSeparator;
            // Ensures a separator between the base URL and the child path.
            if (!filePath.EndsWith(separator)) filePath += separator;

            var childPath = IsCifs ? relPath : relPath.Replace(@"\", "/");
            // relPath must start with the drive name plus one separator. For example, with Name
            // "Docs" and relPath "Docs\a\b.txt", the text after the first 5 characters ("a/b.txt")
            // is appended to the URL. A shorter relPath throws.
            filePath += childPath.Substring(Name.Length + 1);

            return filePath;
        }

        public override string ToString()
        {
            // The numbered placeholders follow the argument order, not the order in which they
            // appear in the text.
            return string.Format("Name - {2} (RemoteName - {3}), {4}: {5}, Id - {0}, IsShared - {1}, ShareGuid - {6}, SharedStorageOwner - {7}, UseAlterAuth - {8}, IsCheckOutSupported - {9}, IsVersioningSupported - {10}, IsRecycleBinSupported - {11}, IsUserPersonal - {12}, StorageSpaceId - {13}, Access - {14}", Id, IsShared, Name, RemoteName, StorageType, Url, ShareGuid, SharedStorageOwner, UseAlterAuth, CheckOutSupported, VersioningSupported, RecycleBinSupported, IsUserPersonal, StorageSpaceId, Access);
        }

        public StorageInfo ToStorageInfo()
        {
            return new StorageInfo
            {
                Id = Id,
                ShareGuid = ShareGuid,
                Name = Name,
                RemoteName = RemoteName,
                Url = Url,
                Type = StorageType,
                IsAlterAuth = UseAlterAuth,
                Credentials = new NetworkCredential(UserName, Password),
                Access = Access,
                IsVersionsSupported = VersioningSupported,
                IsCheckOutSupported = CheckOutSupported,
                IsRecycleBinSupported = RecycleBinSupported,
                IsShared = IsShared,
                SharedStorageOwner = SharedStorageOwner,
                IsUserPersonal = IsUserPersonal,
                StorageSpaceId = StorageSpaceId
            };
        }

        public StorageChangeInfo ToStorageChangeInfo(StorageChangeAction action = StorageChangeAction.None, string oldSiteName = null)
        {
            return new StorageChangeInfo
            {
                Action = action,
                Id = Id,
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
                IsShared = IsShared,
                SharedStorageOwner = SharedStorageOwner,
                IsUserPersonal = IsUserPersonal,
                StorageSpaceId = StorageSpaceId
            };
        }

        public StorageSettings ToStorageSettings()
        {
            return new StorageSettings
            {
                Id = Id,
                ShareGuid = ShareGuid,
                UseAlterAuth = UseAlterAuth,
                Url = Url,
                UserName = UserName,
                Password = Password,
                Name = Name,
                RemoteName = RemoteName,
                IsValid = IsValid,
                StorageType = StorageType,
                ExternalGuid = ExternalGuid,
                Provisioned = Provisioned,
                CheckOutSupported = CheckOutSupported,
                VersioningSupported = VersioningSupported,
                RecycleBinSupported = RecycleBinSupported,
                Access = Access,
                IsShared = IsShared,
                SharedStorageOwner = SharedStorageOwner,
                IsUserPersonal = IsUserPersonal,
                IsUserBackup = IsUserBackup,
                StorageSpaceId = StorageSpaceId
            };
        }
    }

    /// <summary>
    /// Storages are equal when their names match exactly, with case counted. A null Name throws.
    /// </summary>
    public class StorageItemComparer : IEqualityComparer<StorageSettings>
    {
        public bool Equals(StorageSettings site1, StorageSettings site2)
        {
            return site1.Name.Equals(site2.Name);
        }

        public int GetHashCode(StorageSettings site)
        {
            return site.Name.GetHashCode();
        }

    }
}
