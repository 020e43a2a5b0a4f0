// Stand-in for CefSharp.Core.dll (CefSharp.Common package, not served): Cef with the call the code
// makes. No engine runs, so the global cookie store holds no cookies.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    public static class Cef
    {
        private static readonly ICookieManager sGlobalCookieManager = new CookieManager();

        public static ICookieManager GetGlobalCookieManager() => sGlobalCookieManager;

        private class CookieManager : ICookieManager
        {
            public Task<List<Cookie>> VisitUrlCookiesAsync(string url, bool includeHttpOnly) => Task.FromResult(new List<Cookie>());
        }
    }
}
