/*
 * Fetches the user's checked-out files from the API client and turns each one into a
 * CheckedOutUserFileInfo. Each item's drive is looked up through the shared IApiDrivesProvider, so
 * the storages must be registered first. The item URL is prefixed with the drive's GUID and "://".
 * That is the form ApiDrivesProvider.GetServerPath and GetDriveIdFromUrl take apart again.
 */
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Soap;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Windows.Common.Interfaces;

namespace DorviVio.Windows.Common.Soap13
{
    public class CheckedOutApiHandler : ICheckedOutApi
    {
        private ApiClient _apiClient;
        private readonly IApiDrivesProvider _apiDrivesProvider;

        public CheckedOutApiHandler(ApiClient apiClient, IApiDrivesProvider apiDrivesProvider)
        {
            _apiClient = apiClient;
            _apiDrivesProvider = apiDrivesProvider;
        }

        public async Task<SoapResult<IEnumerable<CheckedOutUserFileInfo>>> GetCheckedOutItems()
        {
            GetUserCheckedOutFilesResult res = await _apiClient.CheckoutAsync();

            return res.GetSoapResult<IEnumerable<CheckedOutUserFileInfo>, GetUserCheckedOutFilesResult>(result =>
            {
                // The array is sized from the result count and filled by index, so the server's
                // order is kept.
                CheckedOutUserFileInfo[] list = new CheckedOutUserFileInfo[result.Result.Count()];
                for (int i = 0; i < list.Length; i++)
                {
                    var item = result.Result.ElementAt(i);
                    // Throws ArgumentException if the item's DriveId matches no registered
                    // storage. The Guid parse throws if the ID is malformed.
                    StorageInfo storage = _apiDrivesProvider.GetDriveById(item.DriveId);
                    // Tags stay null when the server sends none, rather than becoming an empty
                    // array.
                    DocumentTag[] tags = null;
                    if (item.Tags != null)
                    {
                        tags = new DocumentTag[item.Tags.Count()];
                        for (int j = 0; j < tags.Length; j++)
                        {
                            var t = item.Tags.ElementAt(j);
                            tags[j] = new DocumentTag
                            {
                                CategoryId = t.CategoryId,
                                Name = t.Name,
                                Id = t.Id
                            };
                        }
                    }

                    // Same folder calculation as ApiDrivesProvider.GetItemLocation. For example,
                    // name "a.txt", url "/team/docs/a.txt" and drive url "/team" give location
                    // "/docs", and "/team/a.txt" gives "".
                    string location = "";
                    string fileDir = item.Url;
                    if (fileDir.EndsWith(item.Name))
                    {
                        fileDir = fileDir.Substring(0, fileDir.Length - item.Name.Length).TrimEnd('/');
                    }
                    if (!string.IsNullOrEmpty(storage?.Url) && fileDir.Length > storage.Url.Length)
                    {
                        int l = storage.Url.Length;
                        if (storage.Url == "/")
                            l--;
                        location = fileDir.Substring(l);
                    }

                    // DateTimeOffset.DateTime keeps the clock time in the server's offset and
                    // drops the offset itself. FileViewSupportStatus _0 maps to Supported, _1 to
                    // NotSupported, and any other value to Unknown.
                    list[i] = new CheckedOutUserFileInfo
                    {
                        Tags = tags,
                        Location = location,
                        CheckedOutAt = item.CheckedOutAt.DateTime,
                        DriveInfo = storage == null ? null : new ESDriveInfo
                        {
                            Access = (StorageAccess)storage.Access,
                            Id = storage.Id,
                            IsShared = storage.IsShared,
                            Name = storage.Name
                        },
                        IsEditOnlineSupported = item.IsEditOnlineSupported,
                        ModifiedAt = item.Modified.DateTime,
                        Name = item.Name,
                        Size = item.Size,
                        ViewSupportStatus = item.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._0
                            ? ViewSupportStatus.Supported
                            : item.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._1 
                                ? ViewSupportStatus.NotSupported 
                                : ViewSupportStatus.Unknown,
                        Url = (storage != null ? storage.DriveId + "://" : "") + item.Url,
                    };
                }
                return list;
            });
        }
    }
}
