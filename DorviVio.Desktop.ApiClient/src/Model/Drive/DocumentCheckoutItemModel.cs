/*
 * Edit-level document item extended with its checkout lock state.
 */
namespace DorviVio.Desktop.ApiClient.Model.Drive {
	public class DocumentCheckoutItemModel : DocumentEditItemModel {
		public DocumentItemCheckoutStatusModel Checkout { get; set; }
	}
}
