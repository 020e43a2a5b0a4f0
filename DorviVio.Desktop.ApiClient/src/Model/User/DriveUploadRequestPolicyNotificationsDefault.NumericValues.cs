/*
 * Upload request notification default: Off is 0, then Summary 1, PerUpload 2.
 */
namespace DorviVio.Desktop.ApiClient.Model.User
{
    public enum DriveUploadRequestPolicyNotificationsDefault
    {
        Off = 0,
        Summary,
        PerUpload
    }
}
