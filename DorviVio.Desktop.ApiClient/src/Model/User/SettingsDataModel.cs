/*
 * Flags reporting whether shared-in items, workflows, approvals, favourites and history exist,
 * plus a nullable access review id.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsDataModel {
		public bool HasSharedIn { get; set; }
		public bool HasWorkflows { get; set; }
		public bool HasPendingApprovals { get; set; }
		public bool HasRequestsForApproval { get; set; }
		public bool HasFavourites { get; set; }
		public bool HasHistory { get; set; }
		public int? AccessReviewId { get; set; }
	}
}
