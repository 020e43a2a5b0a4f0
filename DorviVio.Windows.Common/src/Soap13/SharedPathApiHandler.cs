/*
 * Creates and reads shared paths through the REST ApiClient, translating between the drive names
 * that callers use and the drive ids that the API uses. Creating resolves the drive id and
 * converts the relative path before posting. Reading looks the returned drive id up again to fill
 * in the drive's guid, name and sharing flag.
 */
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using System;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Soap13
{
    public class SharedPathApiHandler : ISharedPathApi
    {
        private ApiClient _apiClient;
        private readonly IApiDrivesProvider _apiDrivesProvider;
        public SharedPathApiHandler(ApiClient apiClient, IApiDrivesProvider apiDrivesProvider)
        {
            _apiClient = apiClient;
            _apiDrivesProvider = apiDrivesProvider;
        }

        public async Task<CreateSharedPathSoapResult> CreateSharedPath(string driveName, string relPath)
        {
            var driveId = _apiDrivesProvider.GetDriveId(driveName);

            // GetServerPath is called statically on ApiDrivesProvider, not on the injected
            // provider.
            var pos = ApiDrivesProvider.GetServerPath(relPath);

            var cspRes = await _apiClient.SharedPathsPostAsync(new CreateSharedPathModel
            {
                DriveId = driveId,
                Path = pos
            });

            return cspRes.GetSoapResult<CreateSharedPathSoapResult>(result =>
            {
                result.Result = cspRes.Result;
                // Both the success value and the share link come straight from the response.
                result.Link = cspRes.Link;
            });
        }

        public async Task<GetSharedPathSoapResult> GetSharedPath(Guid sharedPathId)
        {
            var gspRes = await _apiClient.SharedPathsGetAsync(sharedPathId);

            return gspRes.GetSoapResult<GetSharedPathSoapResult>(result =>
            {
                // If the lookup returns null, DriveGuid and DriveName are null and IsShared is
                // false. The numeric DriveId is always 0, and the drive is identified only by
                // DriveGuid.
                var d = _apiDrivesProvider.GetDriveById(gspRes.Result.DriveId);

                result.DriveId = 0;
                result.DriveGuid = d?.DriveId;
                result.DriveName = d?.Name;
                result.Path = gspRes.Result.Url;
                result.IsShared = d?.IsShared == true;
            });
        }
    }
}
