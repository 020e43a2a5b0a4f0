/*
 * Messenger payload naming which credential changed; ApiConnectionStatusProvider resets to
 * LoggedOut only for Url or Username.
 */
namespace DorviVio.Desktop.ApiClient.Message {
	public enum CredentialsChangedWhat {
		Nothing,
		Url,
		Username,
		Password,
		TlsProtocol
	}

	public class CredentialsChangedMessage {
		public CredentialsChangedWhat What { get; private set; }

		public CredentialsChangedMessage(CredentialsChangedWhat what) {
			What = what;
		}
	}
}
