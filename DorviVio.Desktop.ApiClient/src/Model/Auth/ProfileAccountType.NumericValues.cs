/*
 * Distinguishes two profile account kinds; RegisteredUser implicitly takes the value 1.
 */
namespace DorviVio.Desktop.ApiClient.Model.Auth
{
    public enum ProfileAccountType
    {
        DorviVioUser = 0,
        RegisteredUser,
    }
}
