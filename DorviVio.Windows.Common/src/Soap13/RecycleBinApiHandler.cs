/*
 * Exposes a drive's recycle bin through the REST ApiClient: listing deleted items, deleting them
 * permanently, and restoring them. Every method first resolves the caller's drive name to a drive
 * id through IApiDrivesProvider. Listing also fetches the drive record, so each item's server URL
 * can be turned into a folder path relative to the drive root and prefixed with the drive id.
 * Responses go through GetSoapResult, where lambdas convert server models into RBFileInfo arrays
 * or yes/no values.
 */
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RBFileInfo = DorviVio.Windows.Common.Data.RBFileInfo;

namespace DorviVio.Windows.Common.Soap13
{
    public class RecycleBinApiHandler : IRecycleBinApi
    {
        private ApiClient _apiClient;
        /// <summary>
        /// Resolves between drive names, drive ids and drive records; the same instance serves
        /// every method.
        /// </summary>
        private readonly IApiDrivesProvider _apiDrivesProvider;
        public RecycleBinApiHandler(ApiClient apiClient, IApiDrivesProvider apiDrivesProvider)
        {
            _apiClient = apiClient;
            _apiDrivesProvider = apiDrivesProvider;
        }

        public async Task<SoapResult<IEnumerable<RBFileInfo>>> GetRecycleBinItems(string driveName)
        {
            var driveId = _apiDrivesProvider.GetDriveId(driveName);
            // drive may be null, and later steps fall back to empty strings in that case.
            var drive = _apiDrivesProvider.GetDriveById(driveId);

            var ornRes = await _apiClient.RecycleBinAsync(driveId);

            return ornRes.GetSoapResult<IEnumerable<RBFileInfo>, GetDriveRecycleBinItemsResult>(result =>
            {
                // The array has one slot per server item, filled in the same order using Count and
                // ElementAt.
                var res = new RBFileInfo[result.Result.Count()];

                for (var i = 0; i < res.Length; i++)
                {
                    var rbii = result.Result.ElementAt(i);

                    // tags stays null when the server sends no tag list. An empty server list
                    // gives an empty List.
                    List<DocumentTag> tags = null;
                    if (rbii.Tags != null)
                    {
                        tags = new List<DocumentTag>();
                        for (var j = 0; j < rbii.Tags.Count(); j++)
                        {
                            var tag = rbii.Tags.ElementAt(j);

                            tags.Add(new DocumentTag
                            {
                                CategoryId = tag.CategoryId,
                                Name = tag.Name,
                                Id = tag.Id
                            });
                        }
                    }

                    // Strips the item's own name from its URL to get the parent folder. For
                    // example, Url "/Docs/Reports/a.txt" with Name "a.txt" gives "/Docs/Reports".
                    var relativePath = "";
                    var itemPath = rbii.Url;
                    if (itemPath.EndsWith(rbii.Name))
                    {
                        itemPath = itemPath.Substring(0, itemPath.Length - rbii.Name.Length).TrimEnd('/');
                    }

                    // With drive Url "/Docs" (length 5), the parent "/Docs/Reports" gives
                    // "/Reports". For a root Url "/", the cut moves back one character so the
                    // leading slash is kept, and "/Reports" stays "/Reports". A parent no longer
                    // than the drive Url leaves the relative path empty.
                    if (!string.IsNullOrEmpty(drive?.Url))
                    {
                        if (itemPath.Length > drive.Url.Length)
                        {
                            var idx = drive.Url.Length;
                            if (drive.Url == "/")
                                idx--;
                            relativePath = itemPath.Substring(idx);
                        }
                    }

                    // ServerPath is the drive id, then "://", then the full URL, or just the bare
                    // URL when the drive is unknown. Created and Modified become Unix seconds,
                    // while DeleteTime keeps a DateTime.
                    res[i] = new RBFileInfo
                    {
                        Id = rbii.Id,
                        DeleteTime = rbii.DeletedOn.DateTime,
                        OwnerFullname = rbii.DeletedBy,
                        FileName = rbii.Name,
                        IsFolder = rbii.IsDirectory,
                        Tags = tags,
                        ServerCreationTime = rbii.Created.ToUnixTimeSeconds(),
                        ServerPath = (drive == null ? "" : drive.DriveId + "://") + rbii.Url,
                        RelativePath = relativePath,
                        ServerSize = rbii.Size,
                        ServerTime = rbii.Modified.ToUnixTimeSeconds()
                    };
                }

                return res;
            });
        }

        public async Task<YesNoSoapResult> RemoveRecycleBinItems(string driveName, IEnumerable<RBFileInfo> items)
        {
            var driveId = _apiDrivesProvider.GetDriveId(driveName);

            // Null items sends RemoveAll = true with null ids, which targets the whole bin. An
            // empty list sends RemoveAll = false with no ids.
            var orrbiRes = await _apiClient.RecycleBinDeleteAsync(driveId, new DeleteRecycleBinItemsModel
            {
                RecycleBinItemIds = items?.Select(x => x.Id),
                RemoveAll = items == null
            });

            // Result is set to true without reading anything from the response body.
            return orrbiRes.GetSoapResult<YesNoSoapResult>(result => result.Result = true);
        }

        public async Task<PartialYesNoSoapResult> RestoreRecycleBinItems(string driveName, IEnumerable<RBFileInfo> items, bool isOverwrite)
        {
            var driveId = _apiDrivesProvider.GetDriveId(driveName);

            // Null items passes null ids. Overwrite is forwarded exactly as given.
            var req = new RestoreRecycleBinItemsModel
            {
                RecycleBinItemIds = items?.Select(i => i.Id),
                Overwrite = isOverwrite
            };

            var rrbRes = await _apiClient.RecycleBinRestoreAsync(driveId.ToString(), req);

            return rrbRes.GetSoapResult<PartialYesNoSoapResult>(result =>
            {
                // The call counts as a success only when ResultCode is 0. SuccessItems lists the
                // URLs of the items the server returned, or is null if it returned no list.
                result.Result = rrbRes.ResultCode == 0;
                result.SuccessItems = rrbRes.Result?.Select(item => item.Url).ToArray();
            });
        }
    }
}
