/*
 * File request settings: OTP label and maximum duration.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsFileRequest {
		public string OtpLabel { get; set; }
		public int MaxDuration { get; set; }
	}
}
