/*
 * Notification default for share policies, read from DriveSharePolicyModel.NotificationsDefault.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public enum DriveSharePolicyNotificationsDefault {
		DownloadAttempts,
		EveryTime
	}
}
