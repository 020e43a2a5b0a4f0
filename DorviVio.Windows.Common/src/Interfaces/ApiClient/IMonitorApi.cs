using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IMonitorApi"/>.
    /// </summary>
    public interface IMonitorApi
    {
        /// <summary>
        /// Lets callers check whether monitor activity can be queried before calling
        /// GetMonitorActivity; the interface itself does not enforce this.
        /// </summary>
        bool IsMonitorActivitySupport { get; }

        /// <summary>
        /// Deletes Monitor Item.
        /// </summary>
        /// <param name="monitorIds">The monitorIds <see cref="int[]"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{YesNoSoapResult}"/></returns>
        Task<YesNoSoapResult> DeleteMonitorItem(int[] monitorIds);

        /// <summary>
        /// Updates Monitor Items.
        /// </summary>
        /// <param name="monitorItems">The monitorItems<see cref="TrackChangesItemUpdateInfo[]"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{YesNoSoapResult}"/></returns>
        Task<YesNoSoapResult> UpdateMonitorItems(TrackChangesItemUpdateInfo[] monitorItems);

        /// <summary>
        /// Creates Monitor Items.
        /// </summary>
        /// <param name="driveName">The driveName <see cref="string"/>.</param>
        /// <param name="files">The files <see cref="IEnumerable{string}"/>.</param>
        /// <param name="actions">The actions <see cref="IEnumerable{TrackChangesItemAction}"/>.</param>
        /// <param name="notificationType">The notificationType <see cref="TrackChangesNotificationType"/>.</param>
        /// <param name="changesType">The changesType <see cref="TrackChangesType"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{SoapResult{IEnumerable{TrackChangesItemInfo}}}"/></returns>
        Task<SoapResult<IEnumerable<TrackChangesItemInfo>>> CreateMonitor(string driveName, IEnumerable<string> files, IEnumerable<TrackChangesItemAction> actions, TrackChangesNotificationType notificationType, TrackChangesType changesType);

        /// <summary>
        /// Gets the Monitor Item.
        /// </summary>
        /// <param name="monitorId">The monitorId<see cref="int"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{SoapResult{TrackChangesItemInfo}}"/></returns>
        Task<SoapResult<TrackChangesItemInfo>> GetMonitorItem(int monitorId);

        /// <summary>
        /// Gets the Monitor Items.
        /// </summary>
        /// <returns>A task of <see cref="SoapResult{IEnumerable{TrackChangesItemInfo}}"/>.</returns>
        Task<SoapResult<IEnumerable<TrackChangesItemInfo>>> GetMonitorItems();

        /// <summary>
        /// Gets the Monitor Activity.
        /// </summary>
        /// <param name="filterData">The filterData <see cref="TrackChangesActivityFilterData"/>.</param>
        /// <param name="sortingData">The sortingData <see cref="TrackChangesActivitySortingData"/>.</param>
        /// <param name="pageNumber">The pageNumber <see cref="int"/>.</param>
        /// <returns>A task of <see cref="SoapResult{IEnumerable{TrackChangesActivityInfo}}"/>.</returns>
        Task<SoapResult<IEnumerable<TrackChangesActivityInfo>>> GetMonitorActivity(TrackChangesActivityFilterData filterData, TrackChangesActivitySortingData sortingData, int pageNumber);
    }
}
