/*
 * Profile returned by settings calls; it carries the same data as ProfileModel but with an int
 * PasswordExpirationDays and a Status property in place of AccountStatus.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsProfileModel {
		public string FullName { get; set; }
		public string Email { get; set; }
		public string Mobile { get; set; }
		public string AccountName { get; set; }
		public SettingsProfileAccountType AccountType { get; set; }
		public string CompanyName { get; set; }
		public SettingsProfileStatus Status { get; set; }
		public int PasswordExpirationDays { get; set; }
		public bool IsPasswordExpirationEnabled { get; set; }
		public bool IsChangePasswordEnabled { get; set; }
	}
}
