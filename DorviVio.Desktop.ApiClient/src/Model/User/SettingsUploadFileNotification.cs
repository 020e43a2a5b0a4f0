/*
 * Upload notification settings: a frequency, custom day entries, and message and footer text.
 */
using System.Collections.Generic;

namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsUploadFileNotification {
		public SettingsUploadFileNotificationFrequency Frequency { get; set; }
		public IEnumerable<SettingsCustomDays> CustomDays { get; set; }
		public string Message { get; set; }
		public string FooterText { get; set; }
	}
}
