/*
 * Copies a SharedStorage record into a subclass that adds a drive Guid, so the storage details and
 * a drive id travel as one object. The copy constructor assigns each listed base property from the
 * source in turn. DriveId is not part of SharedStorage and stays Guid.Empty until it is set.
 */
using System;
using DorviVio.Windows.Common.EsShare2;

namespace DorviVio.Windows.Common.Data
{
    public class SharedStorageExtended : SharedStorage
    {
        /// <summary>
        /// Defaults to Guid.Empty; neither constructor assigns it.
        /// </summary>
        public Guid DriveId { get; set; }

        public SharedStorageExtended()
        {
        }

        /// <summary>
        /// Each property is assigned one by one, and any SharedStorage property not named in this
        /// list keeps its default value in the copy. Fields that ss holds as null are copied as
        /// null.
        /// </summary>
        public SharedStorageExtended(SharedStorage ss)
        {
            OTPRequired = ss.OTPRequired;
            SharedStorageId = ss.SharedStorageId;
            Access = ss.Access;
            NoExpiry = ss.NoExpiry;
            Capacity = ss.Capacity;
            CapacityUsed = ss.CapacityUsed;
            ShareGuid = ss.ShareGuid;
            AutoDelete = ss.AutoDelete;
            BackgroundOperationsRequired = ss.BackgroundOperationsRequired;
            CalculatedAt = ss.CalculatedAt;
            CanShare = ss.CanShare;
            CapacityUsedBytes = ss.CapacityUsedBytes;
            CheckOutSupported = ss.CheckOutSupported;
            DeltaSyncSizeLimit = ss.DeltaSyncSizeLimit;
            DeltaSyncSupported = ss.DeltaSyncSupported;
            DocumentTags = ss.DocumentTags;
            DriveInfo = ss.DriveInfo;
            DrivePolicy = ss.DrivePolicy;
            ExpiryAt = ss.ExpiryAt;
            FileExtensions = ss.FileExtensions;
            FileExtensionsWhiteList = ss.FileExtensionsWhiteList;
            FileSizeLimit = ss.FileSizeLimit;
            IsUnderApproval = ss.IsUnderApproval;
            Location = ss.Location;
            NoExpiry = ss.NoExpiry;
            Owner = ss.Owner;
            OwnerName = ss.OwnerName;
            Owners = ss.Owners;
            ParentPermissionId = ss.ParentPermissionId;
            Permissions = ss.Permissions;
            RecipientEmail = ss.RecipientEmail;
            RecipientId = ss.RecipientId;
            RecipientMobile = ss.RecipientMobile;
            RecipientName = ss.RecipientName;
            RecipientOTP = ss.RecipientOTP;
            RecipientType = ss.RecipientType;
            SharedAt = ss.SharedAt;
            ShareGuid = ss.ShareGuid;
            ShareInitiator = ss.ShareInitiator;
            StorageName = ss.StorageName;
            StorageSpaceId = ss.StorageSpaceId;
            StorageType = ss.StorageType;
            StorageUrl = ss.StorageUrl;
            TotalFiles = ss.TotalFiles;
            TotalSize = ss.TotalSize;
            UserStorageProperties = ss.UserStorageProperties;
            VersioningSupported = ss.VersioningSupported;
        }
    }
}
