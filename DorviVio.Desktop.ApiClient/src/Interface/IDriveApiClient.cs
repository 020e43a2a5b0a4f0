/*
 * Contract that lists DriveItemModel entries at a path within one drive.
 */
using DorviVio.Desktop.ApiClient.Model.Drive;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Desktop.ApiClient.Interface {
	public interface IDriveApiClient {
		Task<IEnumerable<DriveItemModel>> GetFiles(string driveId, string path);
	}
}
