/*
 * Reader file action choices held in SettingsFeaturesModel.ReaderFileAction.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public enum SettingsReaderFileAction {
		DownloadFile,
		AskForward
	}
}
