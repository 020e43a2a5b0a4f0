/*
 * Manage settings: OTP label and maximum duration, the same shape as SettingsFileRequest.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsManageModel {
		public string OtpLabel { get; set; }
		public int MaxDuration { get; set; }
	}
}
