/*
 * Text formats for RSA keys. CSP is the default format for ICryptoProvider.Encrypt.
 */
namespace DorviVio.Desktop.Core.Model
{
    public enum RSAKeyFormat
    {
        PEM,
        CSP,
    }
}
