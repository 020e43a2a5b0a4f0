/*
 * Implements the updates API on top of the generated REST client. It reshapes the client's
 * responses into the Application and AppVersionChannelInfo types used by the rest of the client.
 */
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.EsUpdates;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Soap13
{
    public class UpdatesSoapHandler : IUpdatesApi
    {
        /// <summary>
        /// Sent as the application identifier with every update query.
        /// </summary>
        private static readonly string APPLICATION_ID = "DorviVio_Desktop_Windows";

        private readonly ApiClient _apiClient;

        public UpdatesSoapHandler(ApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        public async Task<Application> GetUpdates(int? channelId = null)
        {
            // A null channelId is passed through unchanged to the client call.
            var response = await _apiClient.UpdatesAsync(APPLICATION_ID, channelId);

            // ID comes from the response's transaction id, while the other three fields come from
            // its Result.
            return new Application()
            {
                ID = response.TransactionId,
                Changes = response.Result.Changes,
                Url = response.Result.Url,
                VersionName = response.Result.VersionName
            };
        }

        public async Task<List<AppVersionChannelInfo>> GetUpdateChannels()
        {
            var response = await _apiClient.UpdatesChannelsAsync();

            // Each channel is copied into a new AppVersionChannelInfo, keeping the server's order.
            return response.Result.ToList().ConvertAll(uc =>
            {
                return new AppVersionChannelInfo()
                {
                    Id = uc.Id,
                    IsDefault = uc.IsDefault,
                    Name = uc.Name
                };
            });
        }
    }
}
