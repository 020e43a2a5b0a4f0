/*
 * TLS choice for settings: Auto 0, TLS10 1, TLS12 2, fixed explicitly.
 */
namespace DorviVio.Desktop.ApiClient.Model.User
{
    public enum SettingsTlsProtocol
    {
        Auto = 0,
        TLS10 = 1,
        TLS12 = 2
    }
}
