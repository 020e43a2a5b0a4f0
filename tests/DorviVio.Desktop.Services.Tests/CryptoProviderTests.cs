using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DorviVio.Desktop.Core.Model;
using DorviVio.Desktop.Services.Helper;
using DorviVio.Desktop.Services.Provider;
using Xunit;

namespace DorviVio.Desktop.Services.Tests
{
    public class CryptoProviderTests
    {
        private readonly CryptoProvider _provider = new CryptoProvider(new CryptoSettings { KeySize = 1024, Salt = "salt of 8+ bytes" }, new PemHelper());

        [Fact]
        public void KeyPair_EncryptsWithCspOrPemPublicKey_AndDecryptsWithPrivateKey()
        {
            var keyPair = _provider.CreateKeyPair();
            var pem = _provider.EncodePublicKey(keyPair.Item2);

            Assert.Equal("<creds/>", _provider.Decrypt(keyPair.Item1, _provider.Encrypt(keyPair.Item2, "<creds/>")));
            Assert.Equal("<creds/>", _provider.Decrypt(keyPair.Item1, _provider.Encrypt(pem, "<creds/>", RSAKeyFormat.PEM)));

            var lines = pem.Split('\n');
            Assert.Equal("-----BEGIN PUBLIC KEY-----", lines[0]);
            Assert.Equal("-----END PUBLIC KEY-----", lines[lines.Length - 1]);
            Assert.All(lines, l => Assert.True(l.Length <= 64));
        }

        [Fact]
        public void Symmetric_StringAndStreamPathsShareTheKey()
        {
            var encrypted = _provider.Encrypt("user password");

            Assert.Equal("user password", _provider.Decrypt(encrypted));
            Assert.NotEqual(encrypted, new CryptoProvider(new CryptoSettings { Salt = "other salt" }, new PemHelper()).Encrypt("user password"));

            using (var stream = _provider.GetCryptoStream(new MemoryStream(Convert.FromBase64String(encrypted)), CryptoStreamMode.Read))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                Assert.Equal("user password", reader.ReadToEnd());
            }
        }
    }
}
