/*
 * A new-document template: key, title, file name template and extension.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsNewDocumentModel {
		public string Key { get; set; }
		public string Title { get; set; }
		public string NameTemplate { get; set; }
		public string Extension { get; set; }
	}
}
