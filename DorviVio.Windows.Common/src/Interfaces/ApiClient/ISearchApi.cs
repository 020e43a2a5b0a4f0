using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.SoapResults;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="ISearchApi"/>.
    /// </summary>
    public interface ISearchApi
    {
        /// <summary>
        /// Searches for the specified query.
        /// </summary>
        /// <param name="query">The query<see cref="string"/>.</param>
        /// <param name="driveName">The driveName<see cref="string"/>.</param>
        /// <param name="drivePath">The drivePath<see cref="string"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{SoapResult{IEnumerable{ESFileInfo}}}"/></returns>
        Task<SoapResult<IEnumerable<ESFileInfo>>> Search(string query, string driveName, string drivePath);
    }
}
