/*
 * Settings account kinds, DorviVioUser 0 and RegisteredUser 1, matching ProfileAccountType
 * numbers.
 */
namespace DorviVio.Desktop.ApiClient.Model.User
{
    public enum SettingsProfileAccountType
    {
        DorviVioUser = 0,
        RegisteredUser,
    }
}
