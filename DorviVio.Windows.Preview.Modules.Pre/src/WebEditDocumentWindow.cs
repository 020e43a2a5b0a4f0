/*
 * A preview window variant that keeps the document file when it closes and uses the web-edit view
 * model through the base class's factory hook.
 */
namespace DorviVio.Windows.Preview.Modules.PreviewDocument
{
	public class WebEditDocumentWindow : PreviewDocumentWindow
	{
		public WebEditDocumentWindow(string filePath, string documentName) : base(filePath, documentName)
		{
			// Set after the base constructor has run, which still takes effect because the flag is
			// read only on close.
			IsDeleteFileOnClose = false;
		}

        /// <summary>
        /// Called from the base constructor, before this class's constructor body runs.
        /// </summary>
        protected override PreviewDocumentViewModel CreateViewModel(string filePath, string documentName)
        {
            return new WebEditDocumentViewModel(filePath, documentName);
        }

    }
}
