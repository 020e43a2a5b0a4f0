/*
 * Drive share notification default: Off is 0, then Summary 1, PerDownload 2.
 */
namespace DorviVio.Desktop.ApiClient.Model.User
{
    public enum DriveSharePolicyNotificationsDefault
    {
        Off = 0,
        Summary,
        PerDownload
    }
}
