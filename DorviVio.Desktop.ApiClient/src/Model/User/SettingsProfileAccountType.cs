/*
 * Account kinds for SettingsProfileModel; same members and order as ProfileAccountType, so a cast
 * by value lands on the same name.
 */
using System.ComponentModel;

namespace DorviVio.Desktop.ApiClient.Model.User {
	public enum SettingsProfileAccountType {
		[Description("Local User")]
		LOCAL,
		[Description("Active Directory User")]
		AD,
		[Description("Service")]
		SERVICE,
		[Description("LDAP User")]
		LDAP,
		[Description("SAML Account")]
		SAML2,
		[Description("OAuth User")]
		OAUTH
	}
}
