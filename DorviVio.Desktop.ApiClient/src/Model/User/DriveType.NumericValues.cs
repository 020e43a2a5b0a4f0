/*
 * Drive kinds numbered Default 0, Personal 1, Shared 2 by declaration order.
 */
namespace DorviVio.Desktop.ApiClient.Model.User
{
    public enum DriveType
    {
        Default,
        Personal,
        Shared
    }
}
