/*
 * Preview-level document item extended with tags and an online-edit support flag.
 */
using System.Collections.Generic;

namespace DorviVio.Desktop.ApiClient.Model.Drive {
	public class DocumentEditItemModel : DocumentPreviewItemModel {
		public IEnumerable<DocumentTagModel> Tags { get; set; }
		public bool IsEditOnlineSupported { get; set; }
	}
}
