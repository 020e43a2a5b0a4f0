// Stand-in for CefSharp.dll (CefSharp.Common package, not served): the browser, frame and cookie
// types the code reads. Nothing is rendered.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IWebBrowser
    {
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }

        void ShowDevTools();
    }

    public interface IFrame
    {
        string Url { get; }

        Task<string> GetSourceAsync();
    }

    public class Cookie
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public interface ICookieManager
    {
        Task<List<Cookie>> VisitUrlCookiesAsync(string url, bool includeHttpOnly);
    }
}
