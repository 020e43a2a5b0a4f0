/*
 * Lock flag, holder name and time of a document checkout.
 */
using System;

namespace DorviVio.Desktop.ApiClient.Model.Drive {
	public class DocumentItemCheckoutStatusModel {
		public bool IsLocked { get; set; }
		public string CheckedOutBy { get; set; }
		public DateTimeOffset CheckedOutAt { get; set; }
	}
}
