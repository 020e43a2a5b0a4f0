using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.SoapResults;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IRecycleBinApi"/>.
    /// </summary>
    public interface IRecycleBinApi
    {
        /// <summary>
        /// Gets the RecycleBin items.
        /// </summary>
        /// <param name="driveName">The driveName <see cref="string"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{SoapResult{IEnumerable{RBFileInfo}}}"/></returns>
        Task<SoapResult<IEnumerable<RBFileInfo>>> GetRecycleBinItems(string driveName);

        /// <summary>
        /// Removes RecycleBin items.
        /// </summary>
        /// <param name="driveName">The driveName <see cref="string"/>.</param>
        /// <param name="items">The items <see cref="IEnumerable{RBFileInfo}"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{YesNoSoapResult}"/></returns>
        Task<YesNoSoapResult> RemoveRecycleBinItems(string driveName, IEnumerable<RBFileInfo> items);

        /// <summary>
        /// Restores RecycleBin items.
        /// </summary>
        /// <param name="driveName">The driveName <see cref="string"/>.</param>
        /// <param name="items">The items <see cref="IEnumerable{RBFileInfo}"/>.</param>
        /// <param name="isOverwrite">The isOverwrite <see cref="bool"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{PartialYesNoSoapResult}"/></returns>
        Task<PartialYesNoSoapResult> RestoreRecycleBinItems(string driveName, IEnumerable<RBFileInfo> items, bool isOverwrite);
    }
}
