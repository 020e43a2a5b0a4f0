/*
 * Account kinds with display text; same members in the same order as SettingsProfileAccountType,
 * so values map one to one.
 */
using System.ComponentModel;

namespace DorviVio.Desktop.ApiClient.Model.Auth {
	public enum ProfileAccountType {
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
