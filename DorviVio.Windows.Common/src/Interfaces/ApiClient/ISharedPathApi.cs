using DorviVio.Windows.Common.SoapResults;
using System;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="ISharedPathApi"/>.
    /// </summary>
    public interface ISharedPathApi
    {
        /// <summary>
        /// Creates a SharedPath.
        /// </summary>
        /// <param name="driveName">The driveName<see cref="string"/>.</param>
        /// <param name="relPath">The relPath<see cref="string"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{CreateSharedPathSoapResult}"/></returns>
        Task<CreateSharedPathSoapResult> CreateSharedPath(string driveName, string relPath);

        /// <summary>
        /// Gets a SharedPath.
        /// </summary>
        /// <param name="shareId">The shareId<see cref="Guid"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{GetSharedPathSoapResult}"/></returns>
        Task<GetSharedPathSoapResult> GetSharedPath(Guid shareId);
    }
}
