/*
 * Upload capabilities of a drive: partial upload support with default, minimum and maximum part
 * sizes, and delta sync.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class DrivePropertiesModel {
		public bool IsSupportPartialUpload { get; set; }
		public long DefaultPartSize { get; set; }
		public long MinPartSize { get; set; }
		public long MaxPartSize { get; set; }
		public bool IsDeltaSyncSupported { get; set; }
	}
}
