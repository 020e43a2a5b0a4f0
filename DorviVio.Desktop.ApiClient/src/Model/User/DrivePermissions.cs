/*
 * Permissions a drive grants, listed in DriveModel.Permissions, each with display text in a
 * Description attribute. Members are plain sequential values without a Flags attribute, so a drive
 * holding several permissions lists them as separate entries rather than combining bits.
 */
using System.ComponentModel;

namespace DorviVio.Desktop.ApiClient.Model.User {
	public enum DrivePermissions {
		/// <summary>
		/// Underlying values follow declaration order from 0 (ACCESS is 0, LIST is 1, UPLOAD is 2),
		/// so inserting a member shifts the number of every later one, and any integer stored
		/// earlier would then read as a different permission.
		/// </summary>
		[Description("Access all permission")]
		ACCESS,
		[Description("List permission")]
		LIST,
		[Description("Upload permission")]
		UPLOAD,
		[Description("Rename permission")]
		RENAME,
		[Description("Move permission")]
		MOVE,
		[Description("Copy permission")]
		COPY,
		[Description("Create Folder permission")]
		CREATE_FOLDER,
		[Description("Delete permission")]
		DELETE,
		[Description("Share permission")]
		SHARE_LINK,
		[Description("Share with internal users permission")]
		SHARE_INTERNAL,
		[Description("Manage own share permission")]
		SHARE_OWN,
		[Description("Manage everyone's share permission")]
		SHARE_EVERYONE,
		[Description("Manage everyone's share permission")]
		SHARE_SECURE,
		[Description("Not available in OpenAPI")]
		REQUEST_UPLOAD,
		[Description("Manage own file request permission")]
		FILE_REQUEST_OWN,
		[Description("Manage everyone's file request permission")]
		FILE_REQUEST_EVERYONE,
		[Description("Manage everyone's secure file request permission")]
		FILE_REQUEST_SECURE,
		[Description("Manage favourite permission")]
		FAVOURITES,
		[Description("Manage tag permission")]
		TAGS,
		[Description("Manage category permission")]
		CATEGORIES,
		[Description("Manage replication permission")]
		REPLICATE,
		[Description("Manage collaboration permission")]
		MONITOR,
		[Description("Manage monitor everyone's share permission")]
		MONITOR_SHARE_EVERYONE,
		[Description("Manage monitor everyone's secure share permission")]
		MONITOR_SHARE_SECURE,
		[Description("Manage monitor everyone's upload request permission")]
		MONITOR_FILE_REQUEST_EVERYONE,
		[Description("Manage monitor everyone's secure upload request permission")]
		MONITOR_FILE_REQUEST_SECURE,
		[Description("Manage docu sign inbound permission")]
		DOCUSIGN
	}
}
