/*
 * TLS choice from settings: Default (value 0) or Tls12.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public enum SettingsTlsProtocol {
		Default,
		Tls12
	}
}
