/*
 * Holds a session token pair and the server's RSA public key and turns them into an ESAuth cookie
 * on outgoing HttpWebRequests; GetOAuthCookie reads the cookie of the same name back for a URL.
 */
using System;
using DorviVio.Windows.Common.Utils;
using System.Net;
using GalsaRio.Log;
using GalsaRio.Common.Crypt;
using GalsaRio.Common.Utils;

namespace DorviVio.Windows.Common.Data
{
    public class SoapClientAuthData
    {
        #region crypt properties
        public static string OAUTH_COOKIE_NAME
        {
            get
            {
                return  "ESAuth";
            }
        }

        public string Token { get; set; }

        public string SecretToken { get; set; }

        public int TrackId { get; set; }

        /// <summary>
        /// RSA public key
        /// </summary>
        public string ServerKey { get; set; }
        #endregion

        /// <summary>
        /// Builds an ESAuth stamped with the current UTC time, serializes it to XML and
        /// RSA-encrypts it with ServerKey. The cookie value is Token, then ':', then the Base64
        /// ciphertext, scoped to the request host.
        /// </summary>
        public void AddToWebRequest(HttpWebRequest req)
        {
            Logger.Debug("TrackId - {0}", TrackId);
            ESAuth authData = new ESAuth {Token = Token, SecretToken = SecretToken, TrackId = TrackId, TrackTime = DateTime.UtcNow};
            string tokenDn = Token + ":" + Convert.ToBase64String(RSAHelper.Encrypt(ServerKey, XmlUtil.SerializeToXml(authData, false)));

            if (req.CookieContainer == null)
            {
                req.CookieContainer = new CookieContainer();
            }
            req.CookieContainer.Add(new Cookie(OAUTH_COOKIE_NAME, tokenDn, "", req.RequestUri.Host));
        }

        public static string GetOAuthCookie(string url)
        {
            return GalsaRio.Common.WinApi.Cookie.GetCookie(url, OAUTH_COOKIE_NAME);
        }
    }
}
