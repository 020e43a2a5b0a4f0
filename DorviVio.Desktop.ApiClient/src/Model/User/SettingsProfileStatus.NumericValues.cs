/*
 * Settings profile states zero to four, the same numbers as ProfileAccountStatus.
 */
namespace DorviVio.Desktop.ApiClient.Model.User
{
    public enum SettingsProfileStatus
    {
        Normal = 0,
        Disabled = 1,
        Locked = 2,
        MustChangePassword = 3,
        PasswordExpired = 4
    }
}
