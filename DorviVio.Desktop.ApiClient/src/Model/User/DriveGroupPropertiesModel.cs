/*
 * Pinned and hidden flags plus an optional ordering value and category id.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class DriveGroupPropertiesModel {
		public bool IsPinned { get; set; }
		public bool IsHidden { get; set; }
		public int? OrderValue { get; set; }
		public int? CategoryId { get; set; }
	}
}
