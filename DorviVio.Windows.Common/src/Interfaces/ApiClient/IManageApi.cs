using System;
using System.Threading.Tasks;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IManageApi"/>.
    /// </summary>
    public interface IManageApi
    {
        /// <summary>
        /// Gets the SharedStorages.
        /// </summary>
        /// <returns>A task of <see cref="GetSharedStoragesSoapResult"/>.</returns>
        Task<GetSharedStoragesSoapResult> GetSharedStorages();

        /// <summary>
        /// Gets the SharedStorage by path.
        /// </summary>
        /// <param name="driveId">The driveId<see cref="string"/>.</param>
        /// <param name="relPath">The relPath<see cref="string"/>.</param>
        /// <returns>A task of <see cref="GetSharedStoragesSoapResult"/>.</returns>
        Task<GetSharedStoragesSoapResult> GetSharedStorageByPath(string driveId, string relPath);

        /// <summary>
        /// Updates the ShareStorage.
        /// </summary>
        /// <param name="driveName">The driveName<see cref="string"/>.</param>
        /// <param name="relPath">The relPath<see cref="string"/>.</param>
        /// <param name="storageType">The storageType<see cref="StorageType"/>.</param>
        /// <param name="recipients">The recipients<see cref="ShareStorageRecipient[]"/>.</param>
        /// <param name="expiry">The expiry<see cref="DateTime?"/>.</param> 
        /// <param name="capacity">The capacity<see cref="int"/>.</param>
        /// <param name="autoDelete">The autoDelete<see cref="bool"/>.</param>
        /// <param name="parentId">The parentId<see cref="int?"/>.</param>
        /// <param name="isOtp">The isOtp<see cref="bool"/>.</param>
        /// <param name="maxFileSize">The maxFileSize<see cref="long"/>.</param>
        /// <param name="documentTags">The documentTags<see cref="int[]"/>.</param>
        /// <returns>A task of <see cref="YesNoSoapResult"/>.</returns>
        Task<YesNoSoapResult> UpdateShareStorage(
            string driveName, string relPath,
            StorageType storageType,
            ShareStorageRecipient[] recipients, DateTime? expiry, int capacity, bool autoDelete, int? parentId, bool isOtp, long maxFileSize, int[] documentTags);

        /// <summary>
        /// Deletes the SharedStorages.
        /// </summary>
        /// <param name="driveId">The driveId<see cref="string"/>.</param>
        /// <param name="relPath">The relPath<see cref="string"/>.</param>
        /// <param name="permissionIds">The permissionIds<see cref="int[]"/>.</param>
        /// <returns>A task of <see cref="YesNoSoapResult"/>.</returns>
        Task<YesNoSoapResult> DeleteSharedStorages(string driveId, string relPath, int[] permissionIds);

        /// <summary>
        /// Shareds the storages resend emails.
        /// </summary>
        /// <param name="driveId">The driveId<see cref="string"/>.</param>
        /// <param name="path">The path<see cref="string"/>.</param>
        /// <param name="sharedStorageIds">The sharedStorageIds<see cref="int[]"/>.</param>
        /// <returns>A task of <see cref="YesNoSoapResult"/>.</returns>
        Task<YesNoSoapResult> SharedStoragesResendEmails(string driveId, string path, int[] sharedStorageIds);

        /// <summary>
        /// Remove my shared storage access rights.
        /// </summary>
        /// <param name="driveId">The driveId<see cref="string"/>.</param>
        /// <returns>A task of <see cref="YesNoSoapResult"/>.</returns>
        Task<YesNoSoapResult> RemoveMyAccess(string driveId);
    }
}
