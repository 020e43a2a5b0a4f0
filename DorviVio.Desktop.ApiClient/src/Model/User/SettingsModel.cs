/*
 * Root of the settings tree returned by IUserApiClient.GetSettings, with one nested object per
 * area. Each section is a separate reference that may be null, so a caller reading
 * Connection.TlsProtocol, for example, should check Connection first. The Profile section is also
 * available alone through GetUserProfile.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsModel {
		public SettingsSystemModel System { get; set; }
		public SettingsPreviewModel Preview { get; set; }
		public SettingsWebEditModel WebEdit { get; set; }
		public SettingsSearchModel Search { get; set; }
		public SettingsConnectionModel Connection { get; set; }
		public SettingsNewDocumentsModel NewDocuments { get; set; }
		public SettingsFeaturesModel Features { get; set; }
		public SettingsStorageModel Storage { get; set; }
		public SettingsShareModel Share { get; set; }
		public SettingsFileRequest FileRequest { get; set; }
		public SettingsManageModel Manage { get; set; }
		public SettingsDriveCategoriesModel DriveCategories { get; set; }
		public SettingsUploadFileNotification UploadFileNotification { get; set; }
		public SettingsDataModel Data { get; set; }
		public SettingsProfileModel Profile { get; set; }
	}
}
