/*
 * Two result types carry lists of shared storages. The extension class converts between server
 * SharedStorage records and the client's StorageInfo and access levels. ToStorageInfo copies the
 * record's fields, parses the storage type text and picks an owner label. It then makes sure the
 * URL ends with a path separator, and derives the access, download and web-edit flags through the
 * other extensions. GetPermissionsList goes the other way: it expands an access level into a
 * permission array and adds Download and Edit on request. IsAllowDownload, IsAllowWebEdit and
 * GetPermissionsList read SoapManager.Instance, so that must be set before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Config;
using StorageAccess = DorviVio.Windows.Common.Provision.StorageAccess;
using UserStorageProperties = DorviVio.Windows.Common.Provision.UserStorageProperties;

namespace DorviVio.Windows.Common.SoapResults
{

    public class GetCopyFromSharedStoragesSoapResult : SoapResult
    {
        public List<DistinctSharedStorage> Result { get; set; }
    }

    public class GetSharedStoragesSoapResult: SoapResult
    {
        public List<SharedStorageExtended> Result { get; set; }
    }

    public static class SharedStoragesExtensions
    {
        public static StorageInfo ToStorageInfo(this SharedStorage storageItem)
        {
            // The parse ignores case and its result is not checked. An unknown or null type string
            // leaves storageType at default(StorageType) and raises no error.
            Enum.TryParse(storageItem.StorageType, true, out StorageType storageType);

            // Id and StorageSpaceId both take SharedStorageId, and IsProvisioned and IsShared are
            // always true. The owner label joins Owners with ", " when the array has items, so
            // {"A","B"} gives "A, B". Otherwise it uses OwnerName, or Owner when OwnerName is
            // null. A null DrivePolicy gives default policy settings. Null user properties give
            // IsHidden and IsPinned false and a null CategoryId and OrderValue.
            var storageInfo = new StorageInfo()
            {
                Id = storageItem.SharedStorageId,
                ShareGuid = storageItem.ShareGuid,
                Name = storageItem.StorageName,
                Type = storageType,
                Url = storageItem.StorageUrl,
                IsProvisioned = true,
                IsShared = true,
                IsVersionsSupported = storageItem.VersioningSupported,
                IsCheckOutSupported = storageItem.CheckOutSupported,
                IsDeltaSyncSupported = storageItem.DeltaSyncSupported,
                DeltaSyncSizeLimit = (int)storageItem.DeltaSyncSizeLimit,
                SharedStorageOwner = storageItem.Owners is null || storageItem.Owners.Length == 0 ? storageItem.OwnerName ?? storageItem.Owner : string.Join(", ", storageItem.Owners),
                StorageSpaceId = storageItem.SharedStorageId,
                PolicySettings = storageItem.DrivePolicy != null ? new DrivePolicySettings(storageItem.DrivePolicy) : new DrivePolicySettings(),
                UserStorageProperties = new UserStorageProperties
                {
                    CategoryId = storageItem.UserStorageProperties?.CategoryId,
                    IsHidden = storageItem.UserStorageProperties?.IsHidden ?? false,
                    IsPinned = storageItem.UserStorageProperties?.IsPinned ?? false,
                    OrderValue = storageItem.UserStorageProperties?.OrderValue
                }
            };

            // Adds the separator only when it is missing. With "/" as separator, ".../docs"
            // becomes ".../docs/", while ".../docs/" stays unchanged.
            if (!storageInfo.Url.EndsWith(storageInfo.PathSeparator))
            {
                storageInfo.Url += storageInfo.PathSeparator;
            }

            // These three flags are set after construction, from the same record's CanShare and
            // Permissions.
            storageInfo.Access = storageItem.GetStorageAccess();
            storageInfo.IsAllowDownload = storageItem.IsAllowDownload();
            storageInfo.IsAllowWebEdit = storageItem.IsAllowWebEdit();

            return storageInfo;
        }
        /// <summary>
        /// Servers that pass the version check need the Download permission, and older ones accept
        /// Read. Null Permissions gives false.
        /// </summary>
        public static bool IsAllowDownload(this SharedStorage storageItem)
        {
#pragma warning disable CS0612
            if (SoapManager.Instance.IsVersion_10_1_0_3498())
#pragma warning restore CS0612
            {
                return storageItem.Permissions?.Contains(StoragePermissionType.Download) == true;
            }
            return storageItem.Permissions?.Contains(StoragePermissionType.Read) == true;
        }

        /// <summary>
        /// Web edit needs both the login feature flag and the Edit permission. Null Permissions
        /// gives false.
        /// </summary>
        public static bool IsAllowWebEdit(this SharedStorage storageItem)
        {
            if (SoapManager.Instance.LoginStatusProvider.LoginFeatures.IsSupportWebEdit)
            {
                return storageItem.Permissions?.Contains(StoragePermissionType.Edit) == true;
            }
            return false;
        }

        /// <summary>
        /// CanShare wins and gives Owner. Otherwise the first match in the order Owner, Delete,
        /// Write, Read, Viewer decides, so {Read, Delete} gives Author. Null Permissions or none of
        /// these gives NoAccess.
        /// </summary>
        public static StorageAccess GetStorageAccess(this SharedStorage storageItem)
        {
            var access = StorageAccess.NoAccess;
            if (storageItem.CanShare)
            {
                access = StorageAccess.Owner;
            }
            else if (storageItem.Permissions != null)
            {
                if (storageItem.Permissions.Contains(StoragePermissionType.Owner))
                {
                    access = StorageAccess.Owner;
                }
                else if (storageItem.Permissions.Contains(StoragePermissionType.Delete))
                {
                    access = StorageAccess.Author;
                }
                else if (storageItem.Permissions.Contains(StoragePermissionType.Write))
                {
                    access = StorageAccess.Contributor;
                }
                else if (storageItem.Permissions.Contains(StoragePermissionType.Read))
                {
                    access = StorageAccess.Reader;
                }
                else if (storageItem.Permissions.Contains(StoragePermissionType.Viewer))
                {
                    access = StorageAccess.Viewer;
                }
            }

            return access;
        }

        /// <summary>
        /// Inverse of GetStorageAccess. It always returns a non-null array, and an unmatched level
        /// gives an empty one before the optional additions.
        /// </summary>
        public static StoragePermissionType[] GetPermissionsList(this StorageAccess access, bool isAllowDownload, bool isAllowWebEdit)
        {
            StoragePermissionType[] permissions = null;
            // Servers that pass this check get Viewer in every level from Viewer up. On older
            // servers Viewer is never included, and the Viewer level falls through to an empty
            // array.
            if (SoapManager.Instance.IsVersion_8_1_0_1500())
            {
                if (access == StorageAccess.Owner)
                {
                    permissions = new StoragePermissionType[] {
                        StoragePermissionType.Owner, StoragePermissionType.Write,
                        StoragePermissionType.Read, StoragePermissionType.Viewer,
                        StoragePermissionType.Delete
                    };
                }
                else if (access == StorageAccess.Author)
                {
                    permissions = new StoragePermissionType[] {
                        StoragePermissionType.Write, StoragePermissionType.Read, StoragePermissionType.Viewer,
                        StoragePermissionType.Delete
                    };
                }
                else if (access == StorageAccess.Contributor)
                {
                    permissions = new StoragePermissionType[] {
                        StoragePermissionType.Write, StoragePermissionType.Read, StoragePermissionType.Viewer
                    };
                }
                else if (access == StorageAccess.Reader)
                {
                    permissions = new StoragePermissionType[] {
                        StoragePermissionType.Read, StoragePermissionType.Viewer
                    };
                }
                else if (access == StorageAccess.Viewer)
                {
                    permissions = new StoragePermissionType[] {
                        StoragePermissionType.Viewer
                    };
                }
                else
                {
                    permissions = new StoragePermissionType[0];
                }
            }
            else
            {
                if (access == StorageAccess.Owner)
                {
                    permissions = new StoragePermissionType[] {
                        StoragePermissionType.Owner, StoragePermissionType.Write,
                        StoragePermissionType.Read, StoragePermissionType.Delete
                    };
                }
                else if (access == StorageAccess.Author)
                {
                    permissions = new StoragePermissionType[] {
                        StoragePermissionType.Write, StoragePermissionType.Read, StoragePermissionType.Delete
                    };
                }
                else if (access == StorageAccess.Contributor)
                {
                    permissions = new StoragePermissionType[] {
                        StoragePermissionType.Write, StoragePermissionType.Read
                    };
                }
                else if (access == StorageAccess.Reader)
                {
                    permissions = new StoragePermissionType[] {
                        StoragePermissionType.Read
                    };
                }
                else
                {
                    permissions = new StoragePermissionType[0];
                }
            }

            // Union drops duplicates, so Download appears at most once. A Reader on a newer server
            // with download allowed gives {Read, Viewer, Download}.
            if (isAllowDownload)
            {
                permissions = new List<StoragePermissionType>(permissions).Union(new StoragePermissionType [] { StoragePermissionType.Download }).ToArray();
            }

            // Edit is appended after Download the same way, so with both flags the array ends with
            // Download, Edit.
            if(isAllowWebEdit)
            {
                permissions = new List<StoragePermissionType>(permissions).Union(new StoragePermissionType[] { StoragePermissionType.Edit }).ToArray();
            }
            return permissions;
        }
    }
}
