/*
 * Account states with display text; same members and order as ProfileAccountStatus.
 */
using System.ComponentModel;

namespace DorviVio.Desktop.ApiClient.Model.User {
	public enum SettingsProfileStatus {
		[Description("Active")]
		ACTIVE,
		[Description("Expired")]
		EXPIRED,
		[Description("Pending")]
		PENDING,
		[Description("Disabled")]
		DISABLED
	}
}
