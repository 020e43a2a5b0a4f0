/*
 * Connection settings holding the server's TLS protocol choice.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsConnectionModel {
		public SettingsTlsProtocol TlsProtocol { get; set; }
	}
}
