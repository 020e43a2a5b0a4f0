/*
 * Runs a recursive search through the REST ApiClient and converts each hit into ESFileInfo. The
 * search covers one drive when a drive name is given, and is not limited to a drive otherwise. In
 * the second case each hit's drive is looked up by its own DriveId, and the drive name is prefixed
 * to its relative path. The path handling matches the recycle-bin listing: the item name is
 * stripped from the URL, and the drive's root URL is cut off the front.
 */
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;

namespace DorviVio.Windows.Common.Soap13
{
    public class SearchApiHandler : ISearchApi
    {
        private ApiClient _apiClient;
        private readonly IApiDrivesProvider _apiDrivesProvider;
        
        public SearchApiHandler(ApiClient apiClient, IApiDrivesProvider apiDrivesProvider)
        {
            _apiClient = apiClient;
            _apiDrivesProvider = apiDrivesProvider;
        }

        public async Task<SoapResult<IEnumerable<ESFileInfo>>> Search(string query, string driveName, string drivePath)
        {
            // An empty driveName leaves both driveId and drive null, so the request carries no
            // DriveId.
            var driveId = string.IsNullOrEmpty(driveName) ? null : _apiDrivesProvider.GetDriveId(driveName);
            var drive = string.IsNullOrEmpty(driveId) ? null : _apiDrivesProvider.GetDriveById(driveId);

            var searchRes = await _apiClient.SearchAsync(new SearchForDriveItemsModel
            {
                Query = query,
                DriveId = driveId,
                DrivePath = drivePath,
                IsRecursive = true
            });

            return searchRes.GetSoapResult<IEnumerable<ESFileInfo>, SearchForDriveItemsResult>(result =>
            {
                var res = new List<ESFileInfo>();
                // fixedDrive keeps the drive resolved before the call. When it is null, drive is
                // re-resolved for each hit, so results from different drives each get their own
                // drive record.
                var fixedDrive = drive;

                foreach (var item in result.Result)
                {
                    drive = fixedDrive ?? _apiDrivesProvider.GetDriveById(item.DriveId);

                    var tags = item.Tags == null ? null : item.Tags.Select(t => new DocumentTag
                    {
                        CategoryId = t.CategoryId,
                        Id = t.Id,
                        Name = t.Name
                    }).ToList();

                    // For example, Url "/Docs/Reports/a.txt" under drive Url "/Docs" gives
                    // "/Reports". A root drive Url "/" keeps the leading slash.
                    var relativeItemPath = "";
                    var itemPath = item.Url;
                    if (itemPath.EndsWith(item.Name))
                    {
                        itemPath = itemPath.Substring(0, itemPath.Length - item.Name.Length).TrimEnd('/');
                    }

                    if (!string.IsNullOrEmpty(drive?.Url))
                    {
                        if (itemPath.Length > drive.Url.Length)
                        {
                            var idx = drive.Url.Length;
                            if (drive.Url == "/")
                                idx--;
                            relativeItemPath = itemPath.Substring(idx);
                        }
                    }

                    // Only in a search that is not limited to a drive is the drive name and a
                    // slash put in front. This lets hits with equal paths on different drives be
                    // told apart.
                    if (string.IsNullOrEmpty(driveName))
                    {
                        if (drive != null)
                            relativeItemPath = drive.Name + "/" + relativeItemPath;
                    }

                    // CheckedOutLock is true only when a CheckOut exists and its IsLocked is true.
                    // CheckOutBy is null when there is no CheckOut.
                    res.Add(new ESFileInfo
                    {
                        Tags = tags,
                        RelativePath = relativeItemPath,
                        ServerPath = (drive == null ? "" : (drive.DriveId + "://")) + item.Url,
                        CheckedOutLock = item.CheckOut?.IsLocked == true,
                        CheckOutBy = item.CheckOut?.CheckedOutBy,
                        FileName = item.Name,
                        IsEditOnlineSupported = item.IsEditOnlineSupported,
                        ServerCreationTime = item.Created.ToUnixTimeSeconds(),
                        ServerSize = item.Size,
                        ServerTime = item.Modified.ToUnixTimeSeconds(),
                        ViewSupportStatus = item.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._2 ?
                            ViewSupportStatus.FullySupported :
                            item.FileViewSupportStatus == BaseDriveItemPreviewModelFileViewSupportStatus._1 ?
                                ViewSupportStatus.PartlySupported :
                                ViewSupportStatus.NotSupported,
                        IsFolder = item.IsDirectory,
                    });
                }

                return res;
            });
        }
    }
}
