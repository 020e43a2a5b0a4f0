/*
 * Adapts the API client's history calls to the IHistoryApi contract. Reading history fetches the
 * items from the client and maps each one to a HistoryFileInfo. For each item it looks up the
 * item's drive through the drives provider, which supplies a drive-prefixed URL, a location
 * relative to the drive, and drive details. Clearing sends either a clear-all request or a list of
 * item ids. Both methods wrap the client response through GetSoapResult.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.EsHistory;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using GetHistoryResult = DorviVio.Desktop.ApiClient.OpenApi.Client.GetHistoryResult;

namespace DorviVio.Windows.Common.Soap13
{
    /// <inheritdoc />
    public class HistoryApiHandler : IHistoryApi
    {
        private ApiClient _apiClient;
        private readonly IApiDrivesProvider _apiDrivesProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="HistoryApiHandler"/> class.
        /// </summary>
        public HistoryApiHandler(ApiClient apiClient, IApiDrivesProvider apiDrivesProvider)
        {
            _apiClient = apiClient;
            _apiDrivesProvider = apiDrivesProvider;
        }


        /// <inheritdoc />
        public async Task<SoapResult<IEnumerable<HistoryFileInfo>>> GetHistoryItems()
        {
            var chRes = await _apiClient.HistoryAsync(true);

            // The mapping callback gets the client's result; filling an array by index keeps the
            // output in the same order and length as the response.
            return chRes.GetSoapResult<IEnumerable<HistoryFileInfo>, GetHistoryResult>(result =>
            {
                var docTrackItems = new HistoryFileInfo[result.Result.Count()];
                for (int i = 0; i < docTrackItems.Length; i++)
                {
                    var element = result.Result.ElementAt(i);
                    // The lookup may return null. In that case Location stays empty, fileUrl gets
                    // no drive prefix and DriveInfo is null.
                    var drive = _apiDrivesProvider.GetDriveById(element.DriveId);
                    // Items without tags keep Tags null rather than an empty array.
                    DocumentTag[] docTags = null;
                    if (element.Tags != null)
                    {
                        docTags = new DocumentTag[element.Tags.Count()];
                        for (int j = 0; j < docTags.Length; j++)
                        {
                            var tag = element.Tags.ElementAt(j);
                            docTags[j] = new DocumentTag()
                            {
                                CategoryId = tag.CategoryId,
                                Name = tag.Name,
                                Id = tag.Id,
                            };
                        }
                    }

                    // Location stays empty unless the drive has a non-empty URL and the folder
                    // path is longer than that URL.
                    var url = "";
                    var fileUrl = element.Url;
                    // When the URL does not end with the name, the location below is cut from the
                    // raw URL instead of its folder.
                    if (fileUrl.EndsWith(element.Name))
                    {
                        // For example, Url "/docs/a.txt" with Name "a.txt" becomes "/docs/", and
                        // trimming gives "/docs".
                        fileUrl = fileUrl.Substring(0, fileUrl.Length - element.Name.Length).TrimEnd('/');
                    }
                    if (!string.IsNullOrEmpty(drive?.Url))
                    {
                        // A file directly at the drive root gives a folder path no longer than the
                        // drive URL, so its location stays empty.
                        if (fileUrl.Length > drive.Url.Length)
                        {
                            var offset = drive.Url.Length;
                            // With drive URL "/", the offset drops to 0 so the leading slash is
                            // kept: "/docs" stays "/docs". With drive URL "/root" and folder
                            // "/root/docs", the offset is 5 and the result is "/docs".
                            if (drive.Url == "/")
                            {
                                offset--;
                            }
                            url = fileUrl.Substring(offset);
                        }
                    }

                    // fileUrl uses the untrimmed element URL, prefixed with the drive's DriveId
                    // and "://" when a drive was found. DriveInfo uses the drive's Id instead.
                    // ViewSupportStatus maps _2 to Supported and _0 to Unsupported; any other
                    // value becomes Unknown.
                    docTrackItems[i] = new HistoryFileInfo()
                    {
                        Action = TrackAction.None,
                        CacheTTL = 0,
                        creationTime = element.Created.DateTime,
                        fileName = element.Name,
                        fileUrl = (drive != null ? drive.DriveId + "://" : "") + element.Url,
                        isDirectory = element.IsDirectory,
                        HistoryItemId = element.HistoryItemId,
                        lastModificationTime = element.Modified.DateTime,
                        Location = url,
                        DriveInfo = drive == null
                        ? null
                        : new ESDriveInfo()
                        {
                            Access = (StorageAccess) drive.Access,
                            Id = drive.Id,
                            IsShared = drive.IsShared,
                            Name = drive.Name,
                        },
                        LastAccessedAt = element.LastAccessedAt.DateTime,
                        ViewSupportStatus = element.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._2
                        ? ViewSupportStatus.Supported
                        : (element.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._0
                        ? ViewSupportStatus.Unsupported
                        : ViewSupportStatus.Unknown),
                        fileSize = element.Size,
                        IsEditOnlineSupported = element.IsEditOnlineSupported,
                    };
                }

                // An empty response yields an empty array.
                return docTrackItems;
            });
        }

        /// <inheritdoc />
        public async Task<YesNoSoapResult> ClearHistory(int[] historyItemIds = null)
        {
            // ClearAll is true only for a null argument. An empty array is sent as an explicit id
            // list with ClearAll false.
            var request = new HistoryClearModel()
            {
                ClearAll = historyItemIds == null,
                HistoryItemIds = historyItemIds,
            };
            var chRes = await _apiClient.HistoryClearAsync(request);
            // The callback copies the client's Result flag onto the YesNoSoapResult.
            return chRes.GetSoapResult<YesNoSoapResult>(result => result.Result = chRes.Result);
        }
    }
}
