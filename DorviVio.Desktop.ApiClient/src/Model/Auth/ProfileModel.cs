/*
 * User profile kept by ApiConnectionStatusProvider after login; it mirrors SettingsProfileModel,
 * but here PasswordExpirationDays is a long and the status property is AccountStatus rather than
 * Status.
 */
namespace DorviVio.Desktop.ApiClient.Model.Auth {
	public class ProfileModel {
		public string FullName { get; set; }
		public string AccountName { get; set; }
		public ProfileAccountType AccountType { get; set; }
		public string CompanyName { get; set; }
		public string Email { get; set; }
		public string Mobile { get; set; }
		public ProfileAccountStatus AccountStatus { get; set; }

		public long PasswordExpirationDays { get; set; }
		public bool IsPasswordExpirationEnabled { get; set; }
		public bool IsChangePasswordEnabled { get; set; }
	}
}
