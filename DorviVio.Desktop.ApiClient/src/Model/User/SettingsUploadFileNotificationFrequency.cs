/*
 * Frequency options for SettingsUploadFileNotification; AllDays is the default value 0.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public enum SettingsUploadFileNotificationFrequency {
		AllDays,
		Weekdays,
		Non9to5
	}
}
