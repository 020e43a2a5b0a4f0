/*
 * Symmetric string encryption with AES, plus RSA key-pair and encryption helpers and two format
 * exceptions. EncryptString turns text into Prefix followed by the Base64 ciphertext;
 * DecryptString expects that prefix, strips it and reverses the steps. The one-argument overloads
 * take their key and IV from Constants.DeviceIdHelper, so both directions must use the same helper
 * settings on the same device. Failures in either direction are logged and the input text is
 * returned unchanged, so callers get text back rather than an exception.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GalsaRio.Log;

namespace GalsaRio.Common.Crypt
{
    public class Aes256Crypt
    {
        /// <summary>
        /// DecryptString checks for this same prefix, so changing it makes earlier ciphertext fail
        /// to decrypt.
        /// </summary>
        public static string Prefix = "***";
        public static Encoding Encoding = System.Text.Encoding.UTF8;

        /// <summary>
        /// Asks the helper for a 32-character key and a 16-character IV, matching the AES-256 key
        /// size and the AES block size.
        /// </summary>
        public static string EncryptString(string text)
        {
            Constants.DeviceIdHelper.GetDeviceUniqueId(out string key, out string IV, 32, 16);
            return EncryptString(text, key, IV);
        }
        /// <summary>
        /// The key also serves as the IV, of which only its first 16 bytes are used.
        /// </summary>
        public static string EncryptString(string text, string key)
        {
            return EncryptString(text, key, key);
        }
        internal static string EncryptString(string text, string key, string IV)
        {
            try
            {
                using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
                {
                    // AES accepts keys of 16, 24 or 32 bytes, so any other length throws here and
                    // the catch returns the input text. The IV must reach 16 bytes for the same
                    // reason.
                    aesProvider.Key = System.Text.Encoding.ASCII.GetBytes(key).Take(32).ToArray();
                    aesProvider.IV = System.Text.Encoding.ASCII.GetBytes(IV).Take(16).ToArray();

                    using (ICryptoTransform cryptoTransform = aesProvider.CreateEncryptor())
                    {
                        byte[] plainText = Encoding.GetBytes(text);
                        // The provider's defaults of CBC mode with PKCS7 padding apply, so the
                        // ciphertext length is the plaintext length rounded up to the next
                        // multiple of 16. For example, 5 bytes give 16 and 16 bytes give 32.
                        byte[] cipherText = cryptoTransform.TransformFinalBlock(plainText, 0, plainText.Length);
                        return ((Prefix + Convert.ToBase64String(cipherText)));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Aes256Crypt.EncryptString: ");
            }
            return text;
        }

        public static string DecryptString(string text)
        {
            Constants.DeviceIdHelper.GetDeviceUniqueId(out string key, out string IV, 32, 16);
            return DecryptString(text, key, IV);
        }
        /// <summary>
        /// A null text is caught with the other exceptions, so the method logs and returns null.
        /// </summary>
        internal static string DecryptString(string text, string key, string IV)
        {
            try
            {
                if (text == null)
                {
                    throw new ArgumentNullException("text");
                }

                // Text without the prefix, such as plain text that was never encrypted, is logged
                // and handed back as it is.
                if (!text.StartsWith(Prefix))
                {
                    throw new Aes256FormatException();
                }
                using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
                {
                    aesProvider.Key = System.Text.Encoding.ASCII.GetBytes(key).Take(32).ToArray();
                    aesProvider.IV = System.Text.Encoding.ASCII.GetBytes(IV).Take(16).ToArray();

                    using (ICryptoTransform cryptoTransform = aesProvider.CreateDecryptor())
                    {
                        // A truncated or altered payload makes the Base64 decode or the padding
                        // check throw, and the catch then returns the prefixed input.
                        byte[] encryptedBytes = Convert.FromBase64String(text.Substring(Prefix.Length));
                        byte[] plainText = cryptoTransform.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                        return Encoding.GetString(plainText);
                    }
                }                  
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Aes256Crypt.DecryptString: ");
            }
            return text;
        }
    }
    /// <summary>
    /// RSA helpers that exchange keys as Base64 CSP blobs; provider type 1 selects the RSA full
    /// provider.
    /// </summary>
    public class RSAHelper
{
    public const int KEY_SIZE = 2048;
    /// <summary>
    /// Item1 holds the blob with private and public parts, and Item2 the public-only blob.
    /// </summary>
    public static Tuple<string, string> CreateKeyPair()
    {
        CspParameters cspParams = new CspParameters { ProviderType = 1 };
        RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(KEY_SIZE, cspParams);
        string publicKey = Convert.ToBase64String(rsaProvider.ExportCspBlob(false));
        string privatePublicKey = Convert.ToBase64String(rsaProvider.ExportCspBlob(true));
        return new Tuple<string, string>(privatePublicKey, publicKey);
    }

    /// <summary>
    /// A fresh 2048-bit key is generated and then replaced by the imported public key.
    /// </summary>
    public static byte[] Encrypt(string publicKey, string data)
    {
        CspParameters cspParams = new CspParameters { ProviderType = 1 };
        RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(KEY_SIZE, cspParams);
        rsaProvider.ImportCspBlob(Convert.FromBase64String(publicKey));
        byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(data);
        // False selects PKCS#1 v1.5 padding, which with a 2048-bit key limits the UTF-8 data to
        // 245 bytes.
        byte[] encryptedBytes = rsaProvider.Encrypt(plainBytes, false);
        return encryptedBytes;
    }

    /// <summary>
    /// Needs the Item1 blob from CreateKeyPair, because a public-only blob cannot decrypt.
    /// </summary>
    public static string Decrypt(string privateKey, byte[] encryptedBytes)
    {
        CspParameters cspParams = new CspParameters { ProviderType = 1 };
        RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(KEY_SIZE, cspParams);
        rsaProvider.ImportCspBlob(Convert.FromBase64String(privateKey));
        byte[] plainBytes = rsaProvider.Decrypt(encryptedBytes, false);
        string plainTextData = System.Text.Encoding.UTF8.GetString(plainBytes, 0, plainBytes.Length);
        return plainTextData;
    }
}
    /// <summary>
    /// Both exception types carry an empty message; the decrypt paths throw them when the expected
    /// prefix is missing.
    /// </summary>
    public class WdpFormatException : Exception
    {
        public WdpFormatException() : base("")
        {
        }
        public WdpFormatException(Exception innerException) : base("", innerException)
        {
        }
    }

    public class Aes256FormatException : Exception
    {
        public Aes256FormatException() : base("")
        {
        }
        public Aes256FormatException(Exception innerException) : base("", innerException)
        {
        }
    }
}
