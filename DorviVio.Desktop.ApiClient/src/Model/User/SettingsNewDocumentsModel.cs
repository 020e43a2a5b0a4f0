/*
 * Wrapper holding the list of new-document templates.
 */
using System.Collections.Generic;

namespace DorviVio.Desktop.ApiClient.Model.User {
	public class SettingsNewDocumentsModel {
		public IEnumerable<SettingsNewDocumentModel> Documents { get; set; }
	}
}
