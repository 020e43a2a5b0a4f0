using System;
using System.Text;

namespace GalsaRio.Common.Wpf.Utils
{
    /// <summary>
    /// Builds the clipboard's HTML format (CF_HTML): a header with the byte offsets of the HTML and
    /// of the fragment, then the fragment wrapped in a page with the title.
    /// </summary>
    public static class HtmlFragment
    {
        private const string Header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
        private const string StartFragment = "<!--StartFragment-->";
        private const string EndFragment = "<!--EndFragment-->";

        /// <summary>
        /// The text to put on the clipboard as DataFormats.Html for the fragment; the offsets count
        /// UTF-8 bytes, as the format asks.
        /// </summary>
        public static string CopyToClipboard(string htmlFragment, string title, Uri sourceUrl)
        {
            var sourceLine = sourceUrl != null ? "SourceURL:" + sourceUrl.AbsoluteUri + "\r\n" : string.Empty;
            var pre = "<html><head><title>" + (title ?? string.Empty) + "</title></head><body>" + StartFragment;
            var post = EndFragment + "</body></html>";

            int headerLength = string.Format(Header, 0, 0, 0, 0).Length + sourceLine.Length;
            int startHtml = headerLength;
            int startFragment = startHtml + Encoding.UTF8.GetByteCount(pre);
            int endFragment = startFragment + Encoding.UTF8.GetByteCount(htmlFragment ?? string.Empty);
            int endHtml = endFragment + Encoding.UTF8.GetByteCount(post);

            return string.Format(Header, startHtml, endHtml, startFragment, endFragment) + sourceLine + pre + htmlFragment + post;
        }
    }
}
