using CefSharp;

namespace DorviVio.Windows.Preview.Modules.PreviewDocument.Handler
{
    /// <summary>
    /// A preview offers no browser context menu: its items are removed before it is shown.
    /// </summary>
    internal class PreviewDocumentMenuHandler : IContextMenuHandler
    {
        public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            model.Clear();
        }
    }
}
