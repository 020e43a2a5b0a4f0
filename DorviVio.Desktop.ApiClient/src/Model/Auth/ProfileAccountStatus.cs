/*
 * Account states; Description attributes hold display text, while ToString returns the member
 * name.
 */
using System.ComponentModel;

namespace DorviVio.Desktop.ApiClient.Model.Auth {
	public enum ProfileAccountStatus {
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
