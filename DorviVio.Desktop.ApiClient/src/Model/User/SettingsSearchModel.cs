/*
 * Universal search switch plus a search URL string.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsSearchModel {
		public bool IsUniversalSearchEnabled { get; set; }
		public string SearchUrl { get; set; }
	}
}
