/*
 * Settings section holding whether preview is enabled.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsPreviewModel {
		public bool IsEnabled { get; set; }
	}
}
