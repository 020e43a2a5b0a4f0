/*
 * Adapts the generated Client.ApiClient to the IUserApiClient and IFileVersionsApiClient
 * interfaces. Each method awaits one or more generated API calls and converts the results into the
 * application's Model types through extension methods such as ToDriveModel and ToSettingsModel.
 * Neither class keeps any state beyond the injected client.
 */
using System.Net.Http;
using Microsoft.Extensions.Http;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Desktop.ApiClient.OpenApi.Extension;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    using Model = DorviVio.Desktop.ApiClient.Model;

    public class UserApiClient : IUserApiClient
    {
        private readonly Client.ApiClient _apiClient;

        public UserApiClient(Client.ApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        public async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<Model.User.DriveModel>> GetDrives()
        {
            var data = await _apiClient.UserDrivesAsync();
            var resultData = new System.Collections.Generic.List<Model.User.DriveModel>();
            // Each generated drive is mapped one at a time in the order the server returned them,
            // so an empty Drives list gives an empty result.
            foreach (var item in data.Drives)
            {
                resultData.Add(item.ToDriveModel());
            }
            return resultData;
        }

        /// <summary>
        /// Retrieves the settings and user data asynchronously from the API.
        /// </summary>
        public async System.Threading.Tasks.Task<Model.User.SettingsModel> GetSettings()
        {
            // The three requests run one after another, each awaited before the next one starts.
            // The settings response becomes the base object, and its Data and Profile are then
            // filled in from the other two responses.
            var usResult = await _apiClient.UserSettingsAsync();
            var udResult = await _apiClient.UserDataAsync();
            var userResult = await _apiClient.UserProfileAsync();
            var result = usResult.ToSettingsModel();
            result.Data = udResult.ToSettingsDataModel();
            result.Profile = userResult.ToSettingsProfileModel();
            return result;
        }

        public async System.Threading.Tasks.Task<Model.User.SettingsProfileModel> GetUserProfile()
        {
            var data = await _apiClient.UserProfileAsync();
            return data.ToSettingsProfileModel();
        }
    }

    public class FileVersionsApiClient : IFileVersionsApiClient
    {
        private readonly Client.ApiClient _apiClient;

        public FileVersionsApiClient(Client.ApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        /// <inheritdoc />
        public async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<Model.Versions.VersionModel>> GetVersions(string driveId, string path)
        {
            var generatedVersion = await _apiClient.VersionsListAsync(driveId, path);
            // The ToVersionModel extension converts the whole generated response at once, rather
            // than item by item.
            return generatedVersion.ToVersionModel();
        }
    }
}
