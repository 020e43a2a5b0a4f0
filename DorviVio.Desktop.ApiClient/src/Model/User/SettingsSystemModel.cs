/*
 * System settings section holding HomingDays as an int.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsSystemModel {
		public int HomingDays { get; set; }
	}
}
