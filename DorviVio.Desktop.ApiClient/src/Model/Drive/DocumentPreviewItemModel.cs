/*
 * Base document item extended with its preview support descriptor.
 */
namespace DorviVio.Desktop.ApiClient.Model.Drive {
	public class DocumentPreviewItemModel : DocumentItemModel {
		public DocumentItemModelPreviewSupport PreviewSupport { get; set; }
	}
}
