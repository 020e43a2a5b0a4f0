/*
 * Per-drive policy tree held by DriveModel.Policy: DrivePolicyModel groups one object per area,
 * and each area class is a flat set of flags, limits and defaults. Nothing here validates or links
 * the values, so a required flag and the value it governs are separate properties that callers
 * must read together.
 */
namespace DorviVio.Desktop.ApiClient.Model.User {
	public class DriveDesktopAppPolicyModel {
		public int SyncInterval { get; set; }
		public bool IsSyncEnabled { get; set; }
	}

	public class DrivePolicyModel {
		public DriveSystemPolicyModel System { get; set; }
		public DriveSecurePolicyModel Secure { get; set; }
		public DriveUploadPolicyModel Upload { get; set; }
		public DriveDesktopAppPolicyModel DesktopApp { get; set; }
		public DriveTrackChangesPolicyModel TrackChanges { get; set; }
		public DriveUploadRequestPolicyModel FileRequest { get; set; }
		public DriveSharePolicyModel Share { get; set; }
		public DriveManageFolderPolicyModel Manage { get; set; }
	}

	/// <summary>
	/// A per-drive HomingDays; SettingsSystemModel carries a property of the same name at the
	/// global settings level.
	/// </summary>
	public class DriveSecurePolicyModel {
		public int HomingDays { get; set; }
	}

	public class DriveSystemPolicyModel {
		public bool IsOtpEnabled { get; set; }
	}

	public class DriveTrackChangesPolicyModel {
		public bool IsEnabled { get; set; }
	}

	public class DriveUploadPolicyModel {
		public long FileSize { get; set; }
		public string FileExtensions { get; set; }
		public bool IsFileExtensionsWhiteList { get; set; }
	}

	/// <summary>
	/// Flags pair with values: IsFileSizeRequired with FileSize, IsFileExtensionsRequired with
	/// FileExtensions and IsFileExtensionsWhiteList, IsUploadAttemptsRequired with UploadAttempts;
	/// each flag and its value are independent properties.
	/// </summary>
	public class DriveUploadRequestPolicyModel {
		public bool IsEnabled { get; set; }
		public bool IsExpireRequired { get; set; }
		public bool IsOtpRequired { get; set; }
		public bool IsFileSizeRequired { get; set; }
		public long FileSize { get; set; }
		public bool IsFileExtensionsRequired { get; set; }
		public string FileExtensions { get; set; }
		public bool IsFileExtensionsWhiteList { get; set; }
		public bool IsUploadAttemptsRequired { get; set; }
		public int UploadAttempts { get; set; }
		public int DefaultDuration { get; set; }
		public bool IsNotificationsEnabled { get; set; }
		public DriveUploadRequestPolicyNotificationsDefault NotificationsDefault { get; set; }
	}

	/// <summary>
	/// NotificationsDefault uses a two-member enum, while the upload request policy uses a separate
	/// three-member one.
	/// </summary>
	public class DriveSharePolicyModel {
		public bool IsInternalEnabled { get; set; }
		public bool IsExternalEnabled { get; set; }
		public bool IsOtpRequired { get; set; }
		public bool IsExpireRequired { get; set; }
		public int DefaultDuration { get; set; }
		public int DownloadAttempts { get; set; }
		public bool IsNotificationsEnabled { get; set; }
		public DriveSharePolicyNotificationsDefault NotificationsDefault { get; set; }
	}

	public class DriveManageFolderPolicyModel {
		public bool IsInternalEnabled { get; set; }
		public bool IsExternalEnabled { get; set; }
		public bool IsOtpRequired { get; set; }
		public bool IsExpireRequired { get; set; }
		public int DefaultDuration { get; set; }
		public long FileSize { get; set; }
		public string FileExtensions { get; set; }
		public bool IsFileExtensionsWhiteList { get; set; }
	}
}
