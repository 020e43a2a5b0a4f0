/*
 * States of a file request folder; DriveItemModel holds it as nullable.
 */
namespace DorviVio.Desktop.ApiClient.Model.Drive {
	public enum FileRequestFolderStatus {
		ACTIVE,
		PENDING,
		EXPIRED,
		CANCELLED
	}
}
