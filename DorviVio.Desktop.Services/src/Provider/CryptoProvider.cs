/*
 * Provides two kinds of encryption from one shared CryptoSettings. The first is RSA, with keys
 * passed as Base64 CSP blobs or as PEM text decoded through PemHelper. The second is AES-256,
 * whose key and IV are both derived by PBKDF2 from the settings' Key, Salt and Count. The string
 * Encrypt/Decrypt pair and GetCryptoStream derive the same way, so data encrypted by one decrypts
 * by another only while those settings stay the same. The RSA methods build a new provider on each
 * call and keep no key state.
 */
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Model;
using DorviVio.Desktop.Services.Helper;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DorviVio.Desktop.Services.Provider
{
    public class CryptoProvider : ICryptoProvider
    {
        private CryptoSettings _cryptoSettings;
        private PemHelper _pemHelper;

        /// <summary>
        /// Throws instead of returning null, so the Key, Salt and Count guards below fail with an
        /// argument error when no settings were supplied.
        /// </summary>
        protected CryptoSettings CryptoSettings
        {
            get
            {
                if (_cryptoSettings != null)
                    return _cryptoSettings;
                throw new ArgumentNullException("CryptoSettings");
            }
        }

        protected string Key
        {
            get
            {
                // A null or empty Key is rejected; Salt below follows the same rule.
                if (!string.IsNullOrEmpty(CryptoSettings.Key))
                    return CryptoSettings.Key;
                throw new ArgumentNullException("Key");
            }
        }

        protected string Salt
        {
            get
            {
                if (!string.IsNullOrEmpty(CryptoSettings.Salt))
                    return CryptoSettings.Salt;
                throw new ArgumentNullException("Salt");
            }
        }

        protected int Count
        {
            get
            {
                // Only zero is rejected here; a negative count passes this check.
                if (CryptoSettings.Count != 0)
                    return CryptoSettings.Count;
                throw new ArgumentOutOfRangeException("Count");
            }
        }

        /// <summary>
        /// Reports PEM, while the RSA Encrypt overload defaults to CSP, so callers must pass the
        /// format that matches the key string they hold.
        /// </summary>
        public virtual RSAKeyFormat KeyFormat
        {
            get { return RSAKeyFormat.PEM; }
        }


        public CryptoProvider(CryptoSettings cryptoSettings, PemHelper pemHelper)
        {
            _cryptoSettings = cryptoSettings;
            _pemHelper = pemHelper;
        }

        public virtual Tuple<string, string> CreateKeyPair()
        {
            // KeySize only sets the size of the new pair; for example, 2048 gives a 2048-bit
            // modulus.
            var rsa = new RSACryptoServiceProvider(_cryptoSettings.KeySize);
            var publicKey = Convert.ToBase64String(rsa.ExportCspBlob(false));
            var privateKey = Convert.ToBase64String(rsa.ExportCspBlob(true));

            // Item1 is the private blob, which also holds the public parts, and Item2 is the
            // public blob.
            return new Tuple<string, string>(privateKey, publicKey);
        }

        public virtual string EncodePublicKey(string cspPublicKey)
        {
            return _pemHelper.EncodePublicKey(cspPublicKey);
        }

        public virtual string Decrypt(string privateKey, byte[] encryptedBytes)
        {
            var publicKeyBytes = Convert.FromBase64String(privateKey);

            // ImportCspBlob replaces the key that was sized by the constructor, so the imported
            // blob's own size governs decryption.
            var rsa = new RSACryptoServiceProvider(_cryptoSettings.KeySize);
            rsa.ImportCspBlob(publicKeyBytes);
            // The padding must match the PKCS#1 v1.5 that Encrypt uses, and the bytes are read as
            // UTF-8 because Encrypt encodes the text that way.
            var plainBytes = rsa.Decrypt(encryptedBytes, RSAEncryptionPadding.Pkcs1);
            return Encoding.UTF8.GetString(plainBytes, 0, plainBytes.Length);
        }

        public virtual byte[] Encrypt(string publicKey, string data, RSAKeyFormat keyFormat = RSAKeyFormat.CSP)
        {
            RSACryptoServiceProvider rsa;
            if (keyFormat == RSAKeyFormat.CSP)
            {
                var publicKeyBytes = Convert.FromBase64String(publicKey);
                rsa = new RSACryptoServiceProvider(_cryptoSettings.KeySize);
                rsa.ImportCspBlob(publicKeyBytes);
            }
            else
            {
                rsa = _pemHelper.DecodePublicKey(publicKey);
            }
            var plainBytes = Encoding.UTF8.GetBytes(data);
            // PKCS#1 v1.5 limits one call to the key length in bytes minus 11: a 2048-bit key
            // takes at most 245 UTF-8 bytes, and longer data fails here.
            return rsa.Encrypt(plainBytes, RSAEncryptionPadding.Pkcs1);
        }

        public virtual string Encrypt(string plainData)
        {
            string cryptoString = null;
            var Key = Encoding.UTF8.GetBytes(_cryptoSettings.Key);
            var Salt = Encoding.UTF8.GetBytes(_cryptoSettings.Salt);
            using (var aal = Aes.Create())
            {
                aal.KeySize = 256;
                aal.BlockSize = 128;
                // This is PBKDF2 over the UTF-8 Key text and Salt. The first 32 bytes become the
                // AES key and the next 16 the IV, and Decrypt and GetCryptoStream must take them
                // in this same order.
                using (var key = new Rfc2898DeriveBytes(Key, Salt, _cryptoSettings.Count))
                {
                    aal.Key = key.GetBytes(aal.KeySize / 8);
                    aal.IV = key.GetBytes(aal.BlockSize / 8);
                    using (var encryptor = aal.CreateEncryptor(aal.Key, aal.IV))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
                            using (var writer = new StreamWriter(cryptoStream))
                            {
                                writer.Write(plainData);
                            }
                            // Disposing the writer closes the CryptoStream, which writes the final
                            // padded block, so ToArray must come after it. For example, "abc" is 3
                            // UTF-8 bytes, padded to one 16-byte block, which gives 24 Base64
                            // characters.
                            cryptoString = Convert.ToBase64String(memoryStream.ToArray());
                        }
                    }
                }
            }
            return cryptoString;
        }

        public virtual string Decrypt(string encryptedData)
        {
            string clearText = null;
            var Key = Encoding.UTF8.GetBytes(_cryptoSettings.Key);
            var Salt = Encoding.UTF8.GetBytes(_cryptoSettings.Salt);
            using (var aal = Aes.Create())
            {
                aal.KeySize = 256;
                aal.BlockSize = 128;
                using (var key = new Rfc2898DeriveBytes(Key, Salt, _cryptoSettings.Count))
                {
                    aal.Key = key.GetBytes(aal.KeySize / 8);
                    aal.IV = key.GetBytes(aal.BlockSize / 8);
                    using (var decryptor = aal.CreateDecryptor(aal.Key, aal.IV))
                    {
                        // The input must be Base64 as produced by Encrypt, and the reader decodes
                        // UTF-8 to match the writer's default encoding.
                        using (var memoryStream = new MemoryStream(Convert.FromBase64String(encryptedData)))
                        {
                            var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
                            using (var reader = new StreamReader(cryptoStream))
                            {
                                clearText = reader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            return clearText;
        }


        public Stream GetCryptoStream(Stream plainStream, CryptoStreamMode mode)
        {
            var Key = Encoding.UTF8.GetBytes(_cryptoSettings.Key);
            var Salt = Encoding.UTF8.GetBytes(_cryptoSettings.Salt);
            var aal = Aes.Create();
            aal.KeySize = 256;
            aal.BlockSize = 128;
            var key = new Rfc2898DeriveBytes(Key, Salt, _cryptoSettings.Count);
            aal.Key = key.GetBytes(aal.KeySize / 8);
            aal.IV = key.GetBytes(aal.BlockSize / 8);

            // In Read mode, data pulled from plainStream is decrypted; in Write mode, data pushed
            // in is encrypted. The caller must dispose the returned stream so the final block is
            // flushed, and disposing it also closes plainStream.
            var transform = mode == CryptoStreamMode.Read ? aal.CreateDecryptor(aal.Key, aal.IV) : aal.CreateEncryptor(aal.Key, aal.IV);
            return new CryptoStream(plainStream, transform, mode);
        }
    }
}
