/*
 * Contract that returns the VersionModel history for a file path within a drive.
 */
using DorviVio.Desktop.ApiClient.Model.Versions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Desktop.ApiClient.Interface {
	public interface IFileVersionsApiClient {
		Task<IEnumerable<VersionModel>> GetVersions(string driveId, string path);
	}
}
