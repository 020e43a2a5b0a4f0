/*
 * Feature switches: download confirmation, the reader file action choice, and whether document
 * tags are configured.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsFeaturesModel {
		public bool IsDownloadConfirmationEnabled { get; set; }

		public SettingsReaderFileAction ReaderFileAction { get; set; }

		public bool IsDocumentTagsConfigured { get; set; }
	}
}
