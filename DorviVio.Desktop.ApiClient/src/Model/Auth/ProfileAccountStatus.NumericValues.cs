/*
 * Lists a profile account's state as the fixed numbers zero to four.
 */
namespace DorviVio.Desktop.ApiClient.Model.Auth
{
    public enum ProfileAccountStatus
    {
        Normal = 0,
        Disabled = 1,
        Locked = 2,
        MustChangePassword = 3,
        PasswordExpired = 4
    }
}
