/*
 * One drive as returned by IUserApiClient.GetDrives: a string Id beside a numeric DriveId, its
 * DriveType, a permission list, and nested policy, properties, OTP format and group objects, any
 * of which may be null.
 */
using System.Collections.Generic;

namespace DorviVio.Desktop.ApiClient.Model.User {
	public class DriveModel {
		public string Id { get; set; }
		public int DriveId { get; set; }
		public string Name { get; set; }
		public DriveType Type { get; set; }
		public bool IsRecycleBinEnabled { get; set; }
		public IEnumerable<DrivePermissions> Permissions { get; set; }
		public DrivePolicyModel Policy { get; set; }
		public DrivePropertiesModel Properties { get; set; }
		public DriveOtpFormatsModel OtpFormats { get; set; }
		public DriveGroupPropertiesModel GroupProperties { get; set; }
	}
}
