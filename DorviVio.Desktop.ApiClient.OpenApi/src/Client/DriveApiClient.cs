/*
 * Exposes three drive operations over the shared ApiClient: listing a folder, renaming an item by
 * moving it, and deleting one item by its full path. Replies are mapped to DriveItemModel by
 * extension methods.
 */
using System.Threading.Tasks;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.OpenApi.Extension;
using System.Collections.Generic;
using System.Linq;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client;

public class DriveApiClient : IDriveApiClient
{
    private readonly ApiClient _apiClient;

    public DriveApiClient(ApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    public async Task<IEnumerable<DorviVio.Desktop.ApiClient.Model.Drive.DriveItemModel>> GetFiles(string driveId, string path)
    {
        var result = await _apiClient.DriveItemsListAsync(driveId, path);

        return result.ToDriveItemsModel();
    }

    public async Task<DorviVio.Desktop.ApiClient.Model.Drive.DriveItemModel> Rename(string driveId, string oldName, string newName, bool confirm)
    {
        // A rename is sent as a one-item move from oldName to newName, and confirm is forwarded as
        // IsUserConfirmed.
        var cpReq = new CopyMoveItemsModel
        {
            IsMove = true,
            IsUserConfirmed = confirm,
            Items = new[]
            {
                new CopyMoveItemInfo
                {
                    DestinationPath = newName, 
                    SourcePath = oldName
                }
            }
        };

        var result = await _apiClient.DriveItemsCopymoveAsync(driveId, cpReq);

        // Only the first returned item is mapped. First() throws InvalidOperationException if the
        // result list is empty.
        return result.Result.First().ToDriveItemModel();
    }

    public async Task Delete(string driveId, string fullPath, bool confirm)
    {
        var path = "";
        var name = fullPath;
        // Splits at the last slash: "docs/sub/a.txt" gives path "docs/sub" and name "a.txt". With
        // no slash, path stays "" and the whole string is the name.
        if (fullPath.IndexOf("/") != -1)
        {
            path = fullPath.Substring(0, fullPath.LastIndexOf("/"));
            name = fullPath.Substring(path.Length + 1);
        }

        var deleteReq = new DeleteDriveItemsModel
        {
            IsUserConfirmed = confirm,
            Items = new [] { name }
        };
        // The parent folder goes as the path argument, while the request body lists only the bare
        // item name.
        await _apiClient.DriveItemsDeleteAsync(driveId, path, deleteReq);
    }
}
