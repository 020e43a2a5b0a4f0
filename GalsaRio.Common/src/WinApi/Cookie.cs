using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GalsaRio.Common.WinApi
{
    /// <summary>
    /// Reads cookies from the WinINet store that the system web browser control shares.
    /// </summary>
    public static class Cookie
    {
        private const int INTERNET_COOKIE_HTTPONLY = 0x00002000;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

        /// <summary>
        /// Returns the value of the named cookie for the url, HttpOnly ones included, or null when
        /// there is none.
        /// </summary>
        public static string GetCookie(string url, string cookieName)
        {
            var size = 0;
            if (!InternetGetCookieEx(url, cookieName, null, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) || size <= 0)
            {
                return null;
            }

            var data = new StringBuilder(size);
            if (!InternetGetCookieEx(url, cookieName, data, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            {
                return null;
            }

            // The data reads "name=value", several cookies separated by "; ".
            foreach (var pair in data.ToString().Split(';'))
            {
                var parts = pair.Trim().Split(new[] { '=' }, 2);
                if (parts.Length == 2 && parts[0] == cookieName)
                {
                    return parts[1];
                }
            }

            return null;
        }
    }
}
