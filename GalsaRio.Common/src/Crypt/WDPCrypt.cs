/*
 * Protects strings with Windows DPAPI through ProtectedData under the current user's scope,
 * putting Prefix before the Base64 payload. DecryptString requires that prefix and reverses the
 * steps. As in Aes256Crypt, any failure is logged and the input text is returned.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using GalsaRio.Log;

namespace GalsaRio.Common.Crypt
{
    public class WDPCrypt
    {
        public static readonly string Prefix = "###";
        public static readonly Encoding Encoding = System.Text.Encoding.UTF8;

        /// <summary>
        /// Fetches a key and IV from Constants.DeviceIdHelper outside the try. That call throws
        /// ArgumentOutOfRangeException to the caller when registry IDs are enabled and missing.
        /// </summary>
        public static string EncryptString(string text)
        {
            Constants.DeviceIdHelper.GetDeviceUniqueId(out string key, out string IV, 32, 16);
            return EncryptString(text, key, IV);
        }
        internal static string EncryptString(string text, string key, string IV)
        {
            try
            {
                byte[] clearBytes = Encoding.GetBytes(text);
                // CurrentUser scope ties the result to the Windows user account, so another user
                // cannot unprotect it; no extra entropy is supplied.
                byte[] cryptedBytes = ProtectedData.Protect(clearBytes, null, DataProtectionScope.CurrentUser);
                return Prefix + Convert.ToBase64String(cryptedBytes);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "WDPCrypt.EncryptString: ");
            }
            return text;
        }

        public static string DecryptString(string text)
        {
            Constants.DeviceIdHelper.GetDeviceUniqueId(out string key, out string IV, 32, 16);
            return DecryptString(text, key, IV);
        }
        internal static string DecryptString(string text, string key, string IV)
        {
            try
            {
                if (text == null)
                {
                    throw new ArgumentNullException("text");
                }
                // The "###" prefix keeps these values apart from the "***" values of Aes256Crypt.
                if (!text.StartsWith(Prefix))
                {
                    throw new WdpFormatException();
                }

                byte[] protectedBytes = Convert.FromBase64String(text.Substring(Prefix.Length));
                // Fails for data protected by another user account, and the catch then returns the
                // prefixed input.
                byte[] clearBytes = ProtectedData.Unprotect(protectedBytes, null, DataProtectionScope.CurrentUser);
                return Encoding.GetString(clearBytes);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "WDPCrypt.DecryptString: ");
            }
            return text;
        }
    }
}
