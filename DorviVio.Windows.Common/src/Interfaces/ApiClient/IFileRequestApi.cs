using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.SoapResults;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ExternalRecipient = DorviVio.Windows.Common.EsShare.ExternalRecipient;
using NotificationState = DorviVio.Windows.Common.EsShare2.NotificationState;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IFileRequestApi"/>.
    /// </summary>
    public interface IFileRequestApi
    {
        /// <summary>
        /// Gets the FileRequests.
        /// </summary>
        /// <returns>A task of <see cref="GetUploadRequestsSoapResult"/>.</returns>
        Task<GetUploadRequestsSoapResult> GetFileRequests();

        /// <summary>
        /// Gets the FileRequest based on session.
        /// </summary>
        /// <param name="session">The session<see cref="string"/>.</param>
        /// <returns>A task of <see cref="GetUploadRequestsSoapResult"/>.</returns>
        Task<GetUploadRequestsSoapResult> GetFileRequest(string session);
        
        /// <summary>
        /// Creates the FileRequest.
        /// </summary>
        /// <param name="session">The session<see cref="string"/>.</param>
        /// <param name="storageId">The storageId<see cref="string"/>.</param>
        /// <param name="extRecs">The extRecs<see cref="ExternalRecipient[]"/>.</param>
        /// <param name="validity">The validity<see cref="DateTime"/>.</param>
        /// <param name="noExpiry">The noExpiry<see cref="bool"/>.</param>
        /// <param name="fileSize">The fileSize<see cref="long"/>.</param>
        /// <param name="fileExt">The fileExt<see cref="string[]"/>.</param>
        /// <param name="uploadNumber">The uploadNumber<see cref="int"/>.</param>
        /// <param name="isOtpRequired">The isOtpRequired<see cref="bool"/>.</param>
        /// <param name="subject">The subject<see cref="string"/>.</param>
        /// <param name="message">The message<see cref="string"/>.</param>
        /// <param name="notificationState">The notificationState<see cref="NotificationState"/>.</param>
        /// <param name="isUseExistingSettings">The isUseExistingSettings<see cref="bool"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{CreateUploadRequestSoapResult}"/></returns>
        Task<CreateUploadRequestSoapResult> CreateFileRequest(string session, string storageId, ExternalRecipient[] extRecs, DateTime validity, bool noExpiry, long fileSize, string[] fileExt, int uploadNumber, bool isOtpRequired, string subject, string message, NotificationState notificationState, bool isUseExistingSettings);

        /// <summary>
        /// Updates the FileRequest.
        /// </summary>
        /// <param name="session">The session<see cref="string"/>.</param>
        /// <param name="storageId">The storageId<see cref="string"/>.</param>
        /// <param name="uplaodRequestId">The uplaodRequestId<see cref="int"/>.</param>
        /// <param name="extRecs">The extRecs<see cref="ExternalRecipient[]"/>.</param>
        /// <param name="recsCreate">The recsCreate<see cref="ExternalRecipient[]"/>.</param>
        /// <param name="recsDel">The recsDel<see cref="int[]"/>.</param>
        /// <param name="validity">The validity<see cref="DateTime"/>.</param>
        /// <param name="noExpiry">The noExpiry<see cref="bool"/>.</param>
        /// <param name="isOtpRequired">The isOtpRequired<see cref="bool"/>.</param>
        /// <param name="notificationState">The notificationState<see cref="NotificationState"/>.</param>
        /// <param name="doNotSendEmail">The doNotSendEmail<see cref="bool"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{YesNoSoapResult}"/></returns>
        Task<YesNoSoapResult> UpdateFileRequest(string session, string storageId, int uplaodRequestId, ExternalRecipient[] extRecs, ExternalRecipient[] recsCreate, int[] recsDel, DateTime validity, bool noExpiry, bool isOtpRequired, NotificationState notificationState, bool doNotSendEmail = false);

        /// <summary>
        /// Deletes the FileRequest.
        /// </summary>
        /// <param name="fileRequestIds">The fileRequestIds<see cref="int[]"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{YesNoSoapResult}"/></returns>
        Task<YesNoSoapResult> DeleteFileRequest(int[] fileRequestIds);

        /// <summary>
        /// Files the request resend emails.
        /// </summary>
        /// <param name="fileRequestIds">The fileRequestIds<see cref="int[]"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{YesNoSoapResult}"/></returns>
        Task<YesNoSoapResult> FileRequestResendEmails(int[] fileRequestIds);
        
        /// <summary>
        /// Zips the FileRequest.
        /// </summary>
        /// <param name="fileRequestsIds">The fileRequestsIds<see cref="IEnumerable{int}"/>.</param>
        /// <param name="zipName">The zipName<see cref="string"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{GuidSoapResult}"/></returns>
        Task<GuidSoapResult> ZipFileRequests(IEnumerable<int> fileRequestsIds, string zipName);
    }
}
