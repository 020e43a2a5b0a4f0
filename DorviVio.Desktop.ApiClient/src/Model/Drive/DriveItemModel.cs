/*
 * Most derived document item, returned by IDriveApiClient.GetFiles; the nullable ids and
 * FileRequestFolderStatus may be null, so read them through HasValue.
 */
namespace DorviVio.Desktop.ApiClient.Model.Drive {
	public class DriveItemModel : DocumentCheckoutItemModel {
		public bool IsShared { get; set; }
		public bool IsManaged { get; set; }
		public string ModifiedBy { get; set; }
		public int? FavoriteId { get; set; }
		public int? MonitorReferenceId { get; set; }
		public int? WorkflowShareApprovalId { get; set; }
		public int? WorkflowPermissionApprovalId { get; set; }
		public FileRequestFolderStatus? FileRequestFolderStatus { get; set; }
	}
}
