/*
 * Storage switches for file checkout and file versions.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsStorageModel {
		public bool IsFileCheckOutEnabled { get; set; }
		public bool IsFileVersionsEnabled { get; set; }
	}
}
