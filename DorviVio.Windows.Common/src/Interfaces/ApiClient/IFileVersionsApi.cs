using DorviVio.Windows.Common.SoapResults;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IFileVersionsApi"/>.
    /// </summary>
    public interface IFileVersionsApi
    {
        /// <summary>
        /// Gets the Versions.
        /// </summary>
        /// <param name="driveName">The driveName <see cref="string"/>.</param>
        /// <param name="relPath">The relPath <see cref="string"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{GetVersionsSoapResult}"/></returns>
        Task<GetVersionsSoapResult> GetVersions(string driveName, string relPath);

        /// <summary>
        /// Restores the Version.
        /// </summary>
        /// <param name="driveName">The driveName <see cref="string"/>.</param>
        /// <param name="relPath">The relPath <see cref="string"/>.</param>
        /// <param name="versionNo">The versionNo <see cref="string"/>.</param>
        /// <returns>The result of the async operation <see cref="Task{YesNoSoapResult}"/></returns>
        Task<YesNoSoapResult> RestoreVersion(string driveName, string relPath, string versionNo);
    }
}
