using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using YesNoResult = DorviVio.Desktop.ApiClient.OpenApi.Client.YesNoResult;
using DocumentTag = DorviVio.Windows.Common.EsShare2.DocumentTag;
using ViewSupportStatus = DorviVio.Windows.Common.EsShare2.ViewSupportStatus;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;

namespace DorviVio.Windows.Common.Soap13
{
    public class FavoritesApiHandler : IFavoritesApi
    {
        private ApiClient _apiClient;
        private readonly IApiDrivesProvider _apiDrivesProvider;

        public FavoritesApiHandler(ApiClient apiClient, IApiDrivesProvider apiDrivesProvider)
        {
            _apiClient = apiClient;
            _apiDrivesProvider = apiDrivesProvider;
        }

        public async Task<SoapResult<IEnumerable<FavoriteItem>>> GetFavoriteItems()
        {
            GetFavouriteItemsResult res = await _apiClient.FavouritesGetAsync();

            return res.GetSoapResult<IEnumerable<FavoriteItem>, GetFavouriteItemsResult>(result =>
            {
                FavoriteItem[] list = new FavoriteItem[result.Result.Count()];
                for (int i = 0; i < list.Length; i++)
                {
                    var fitem = result.Result.ElementAt(i);
                    // Throws when the item's DriveId is unknown or is not a GUID.
                    var storage = _apiDrivesProvider.GetDriveById(fitem.DriveId);

                    // A null Tags collection stays null. Otherwise each tag is copied into the
                    // EsShare2 DocumentTag type.
                    var tags = fitem.Tags?.Select(t => new DocumentTag
                    {
                        CategoryId = t.CategoryId,
                        Name = t.Name,
                        Id = t.Id
                    }).ToArray();

                    // An item sitting directly in the drive's folder gets an empty location. For
                    // example, url "/team/a.txt" on drive url "/team" gives dir "/team", which is
                    // not longer than the drive url.
                    string loc = ApiDrivesProvider.GetItemLocation(fitem.Name, fitem.Url, storage.DriveId, storage.Url);

                    // The status mapping matches the one for checked-out files: _0 is Supported,
                    // _1 is NotSupported, and anything else is Unknown.
                    list[i] = new FavoriteItem
                    {
                        FavoriteId = fitem.FavoriteItemId,
                        CreatedAt = fitem.Created.DateTime,
                        FileName = fitem.Name,
                        IsEditOnlineSupported = fitem.IsEditOnlineSupported,
                        IsFolder = fitem.IsDirectory,
                        ItemModifiedDate = fitem.Modified.DateTime,
                        Location = loc,
                        Name = fitem.Name,
                        Size = fitem.Size,
                        Tags = tags,
                        URL = (storage != null ? storage.DriveId + "://" : "") + fitem.Url,
                        ViewSupportStatus = fitem.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._0 
                            ? ViewSupportStatus.Supported 
                            : fitem.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._1 
                                ? ViewSupportStatus.NotSupported 
                                : ViewSupportStatus.Unknown,
                        DriveInfo = storage == null
                            ? null
                            : new ESDriveInfo
                            {
                                Id = storage.Id,
                                Access = (StorageAccess)storage.Access,
                                Name = storage.Name,
                                IsShared = storage.IsShared
                            }
                    };
                }
                return list;
            });
        }

        public async Task<SoapResult<IEnumerable<ESFileInfo>>> AddFavouriteItems(string driveName, IEnumerable<string> items, string relPath)
        {
            // The name is looked up before any request is sent, so an unknown drive name throws
            // ArgumentException and nothing is posted.
            string driveId = _apiDrivesProvider.GetDriveId(driveName);
            // GetServerPath turns "<guid>:///docs/a.txt" into "/docs/a.txt" and passes paths
            // without the prefix unchanged. The Select is lazy and runs when the model's Items are
            // enumerated.
            CreateFavouriteItemsResult res = await _apiClient.FavouritesPostAsync(new CreateFavouriteItemsModel
            {
                DriveId = driveId,
                Items = items.Select(i => ApiDrivesProvider.GetServerPath(i))
            });

            return res.GetSoapResult<IEnumerable<ESFileInfo>, CreateFavouriteItemsResult>(result =>
            {
                List<ESFileInfo> list = new List<ESFileInfo>();
                for (int i = 0; i < result.Result.Count(); i++)
                {
                    var fitem = result.Result.ElementAt(i);

                    // Unlike GetFavoriteItems, the tags here are EsStorage.DocumentTag objects
                    // collected into a List.
                    var tags = fitem.Tags?.Select( t => new EsStorage.DocumentTag
                    {
                        CategoryId = t.CategoryId,
                        Id = t.Id,
                        Name = t.Name
                    }).ToList();

                    // ServerPath reuses the driveId sent in the request rather than looking up
                    // each item's drive. Created and Modified are converted to Unix seconds.
                    list.Add(new ESFileInfo
                    {
                        Tags = tags,
                        FavoriteId = fitem.FavoriteItemId,
                        FileName = fitem.Name,
                        IsEditOnlineSupported = fitem.IsEditOnlineSupported,
                        IsFolder = fitem.IsDirectory,
                        RelativePath = fitem.Url,
                        ServerCreationTime = fitem.Created.ToUnixTimeSeconds(),
                        ServerTime = fitem.Modified.ToUnixTimeSeconds(),
                        ServerPath = driveId + "://" + fitem.Url,
                        ServerSize = fitem.Size,
                        ViewSupportStatus = fitem.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._0 
                            ? EsStorage.ViewSupportStatus.Supported 
                            : fitem.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._1 
                                ? EsStorage.ViewSupportStatus.NotSupported 
                                : EsStorage.ViewSupportStatus.Unknown
                    });
                }
                return list;
            });
        }

        public async Task<YesNoSoapResult> DeleteFavouriteItems(int[] favouritesIds)
        {
            YesNoResult dfRes = await _apiClient.FavouritesDeleteAsync(new DeleteFavouriteItemsModel
            {
                FavouriteItemIds = favouritesIds
            });

            // The delete outcome is copied onto the result after GetSoapResult has set its error
            // fields.
            return dfRes.GetSoapResult<YesNoSoapResult>(result => result.Result = dfRes.Result);
        }
    }
}
