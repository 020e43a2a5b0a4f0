/*
 * Notification default for upload request policies, with FirstTime as an extra option.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public enum DriveUploadRequestPolicyNotificationsDefault {
		UploadAttempts,
		EveryTime,
		FirstTime
	}
}
