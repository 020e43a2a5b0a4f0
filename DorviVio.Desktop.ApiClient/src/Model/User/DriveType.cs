/*
 * Kinds of drive held in DriveModel.Type; each Description gives display text, while ToString
 * still yields the member name, such as MY rather than My Drive.
 */
using System.ComponentModel;

namespace DorviVio.Desktop.ApiClient.Model.User {
	public enum DriveType {
		[Description("My Drive")]
		MY,
		[Description("SharedIn Drive")]
		USERS,
		[Description("Group Drive")]
		GROUP,
		[Description("Collaboration Drive")]
		COLLABORATION,
		[Description("fileRequestUploads Drive")]
		FILE_REQUEST_UPLOADS,
		[Description("fileRequest Drive")]
		FILE_REQUEST,
		[Description("History Drive")]
		HISTORY,
		[Description("Workflow Drive")]
		WORKFLOW,
		[Description("Access Review Drive")]
		ACCESS_REVIEW,
		[Description("Common Drive")]
		COMMON
	}
}
