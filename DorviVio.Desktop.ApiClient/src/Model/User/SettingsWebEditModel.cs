/*
 * Settings section holding whether web editing is enabled.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsWebEditModel {
		public bool IsEnabled { get; set; }
	}
}
