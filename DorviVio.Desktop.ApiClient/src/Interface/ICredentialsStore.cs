/*
 * Read-only source of the server Url, NetworkCredential, SSO flag and TLS protocol mode.
 */
using DorviVio.Desktop.ApiClient.Model.Api;
using System.Net;
using DorviVio.Desktop.Core.Model;

namespace DorviVio.Desktop.ApiClient.Interface {
	public interface ICredentialsStore {
		string Url { get; }
		NetworkCredential Credentials { get; }
		bool IsSso { get; }
		TlsProtocolMode TlsProtocolMode { get; }
	}
}
