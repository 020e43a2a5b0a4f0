using DorviVio.Windows.Common.EsUpdates;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IUpdatesApi"/>.
    /// </summary>
    public interface IUpdatesApi
    {
        /// <summary>
        /// Gets the Updates.
        /// </summary>
        /// <param name="channelId">Update channel if Null will use default channel Id</param>
        /// <returns>An <see cref="Task"/> of <see cref="Application"/></returns>
        Task<Application> GetUpdates(int? channelId = null);

        /// <summary>
        /// Gets the Update Channels
        /// </summary>
        Task<List<AppVersionChannelInfo>> GetUpdateChannels();
    }
}
