/*
 * Messenger payload wrapping an ApiConnectionStatusModel; ApiConnectionStatusProvider sends it
 * only when Status actually changes.
 */
using DorviVio.Desktop.ApiClient.Model.Api;

namespace DorviVio.Desktop.ApiClient.Message {
	public class ApiConnectionStatusChangedMessage {
		public ApiConnectionStatusModel Status { get; set; }

		public ApiConnectionStatusChangedMessage(ApiConnectionStatusModel status) {
			Status = status;
		}
	}
}
