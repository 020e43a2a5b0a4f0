/*
 * Lists of OTP format strings, kept separately for share, upload request and manage-folder use.
 */
using System.Collections.Generic;

namespace DorviVio.Desktop.ApiClient.Model.User {
	public class DriveOtpFormatsModel {
		public IEnumerable<string> Share { get; set; }
		public IEnumerable<string> UploadRequests { get; set; }
		public IEnumerable<string> ManageFolder { get; set; }
	}
}
