/*
 * Share settings: terms text, OTP label and maximum duration.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsShareModel {
		public string TermsAndConditions { get; set; }
		public string OtpLabel { get; set; }
		public int MaxDuration { get; set; }
	}
}
