/*
 * TLS choices for INetworkStatusProvider: automatic, TLS 1.0 or TLS 1.2.
 */
namespace DorviVio.Desktop.Core.Model
{
    public enum TlsProtocolMode
    {
        Auto,
        TLS10,
        TLS12,
    }
}
