using System.Collections.Generic;
using System.Threading.Tasks;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.SoapResults;
using ShareFileInfo = DorviVio.Windows.Common.EsShare.ShareFileInfo;
using NotificationState = DorviVio.Windows.Common.EsShare2.NotificationState;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IShareApi"/>.
    /// </summary>
    public interface IShareApi
    {
        /// <summary>
        /// Gets the SharedIn.
        /// </summary>
        /// <returns>A task of <see cref="GetFileListSoapResult"/>.</returns>
        Task<GetFileListSoapResult> GetSharedIn();

        /// <summary>
        /// Gets the SharedInList.
        /// </summary>
        /// <param name="folderPath">The folderPath<see cref="string"/>.</param>
        /// <param name="shareId">The shareId <see cref="int"/>.</param>
        /// <returns>A task of <see cref="GetFileListSoapResult"/>.</returns>
        Task<GetFileListSoapResult> GetSharedInList(string folderPath, int shareId);

        /// <summary>
        /// Gets the SharedOut.
        /// </summary>
        /// <returns>A task of <see cref="GetFileListSoapResult"/>.</returns>
        Task<GetFileListSoapResult> GetSharedOut();

        /// <summary>
        /// Gets the SharedOutPath.
        /// </summary>
        /// <param name="driveName">Drive Name<see cref="string"/>.</param>
        /// <param name="relPath">The relPath<see cref="string"/>.</param>
        /// <returns>A task of <see cref="GetFileListSoapResult"/>.</returns>
        Task<GetFileListSoapResult> GetSharedOutPath(string driveName, string relPath);

        /// <summary>
        /// Shares the items.
        /// </summary>
        /// <param name="documents">The documents<see cref="ShareFileInfo[]"/>.</param>
        /// <param name="recipients">The recipients<see cref="ShareRecipientInfo[]"/>.</param>
        /// <param name="validityUtc">The validityUtc<see cref="DateTime"/>.</param>
        /// <param name="noExpiry">The noExpiry<see cref="bool"/>.</param>
        /// <param name="subject">The subject<see cref="string"/>.</param>
        /// <param name="message">The message<see cref="string"/>.</param>
        /// <param name="isOtpRequired">The isOtpRequired<see cref="bool"/>.</param>
        /// <param name="isViewOnly">The isViewOnly<see cref="bool"/>.</param>
        /// <param name="numberOfDownloads">The numberOfDownloads<see cref="int"/>.</param>
        /// <param name="notificationState">The notificationState<see cref="NotificationState"/>.</param>
        /// <param name="doNotSendEmail">The doNotSendEmail <see cref="bool"/>.</param>
        /// <param name="driveId">The drive id<see cref="string"/>.</param>
        /// <param name="isSharedDrive">Indicate whether share path is a shared drive</param>
        /// <returns>A task of <see cref="ShareExternalSoapResult"/>.</returns>
        Task<ShareExternalSoapResult> ShareItems(ShareFileInfo[] documents, ShareRecipientInfo[] recipients, System.DateTime validityUtc, bool noExpiry, string subject, string message, bool isOtpRequired, bool isViewOnly, int numberOfDownloads, NotificationState notificationState, bool doNotSendEmail = false, string driveId = null, bool? isSharedDrive = null);

        /// <summary>
        /// Updates the shareItems.
        /// </summary>
        /// <param name="shareInfos">The shareInfos<see cref="ShareInfoToUpdate[]"/>.</param>
        /// <returns>A task of <see cref="YesNoSoapResult"/>.</returns>
        Task<YesNoSoapResult> UpdateShareItems(ShareInfoToUpdate[] shareInfos);

        /// <summary>
        /// Unshares the shareItems.
        /// </summary>
        /// <param name="shareIDs">The shareIDs<see cref="string"/>.</param>
        /// <param name="shareGroupGuid">The shareGroupGuid<see cref="string"/>.</param>
        /// <returns>A task of <see cref="YesNoSoapResult"/>.</returns>
        Task<YesNoSoapResult> UnshareShareItems(string shareIDs, string shareGroupGuid);

        /// <summary>
        /// Gets recipient to share.
        /// </summary>
        /// <param name="driveId">The driveId <see cref="string"/>.</param>
        /// <param name="includeExternalUsers">The includeExternalUsers <see cref="bool"/>.</param>
        /// <param name="includeInternalUsers">The includeInternalUsers <see cref="bool"/>.</param>
        /// <param name="includeGroups">The includeGroups <see cref="bool"/>.</param>
        /// <param name="includeExternalGroups">The includeExternalGroups <see cref="bool"/>.</param>
        /// <param name="filterQuery">The filterQuery<see cref="string"/>.</param>
        /// <returns>A task of <see cref="GetUsersToShareSoapResult"/>.</returns>
        Task<GetUsersToShareSoapResult> GetRecipients(string driveId, bool includeExternalUsers, bool includeInternalUsers = false, bool includeGroups = false, bool includeExternalGroups = false, string filterQuery = null);

        /// <summary>
        /// Shares the resend emails.
        /// </summary>
        /// <param name="shareIds">The shareIds<see cref="int[]"/>.</param>
        /// <returns>A task of <see cref="YesNoSoapResult"/>.</returns>
        Task<YesNoSoapResult> ShareResendEmails(int[] shareIds);

        /// <summary>
        /// Gets the preview url.
        /// </summary>
        /// <param name="shareItemId">The shareItemId<see cref="int"/>.</param>
        /// <param name="relPath">The relPath<see cref="string"/>.</param>
        /// <returns>A task of <see cref="StringSoapResult"/>.</returns>
        Task<StringSoapResult> GetPreviewUrl(int shareItemId, string relPath);

        /// <summary>
        /// Zips the items.
        /// </summary>
        /// <param name="shareId">The shareId<see cref="int"/>.</param>
        /// <param name="files">Items to zip</param>
        /// <param name="zipName">Name of the zip</param>
        /// <param name="isSharedOut">Whether for shared out or shared in</param>
        /// <returns>A task of <see cref="GuidSoapResult"/>.</returns>
        Task<GuidSoapResult> ZipSharedFiles(int shareId, IEnumerable<string> files, string zipName, bool isSharedOut);
    }
}
