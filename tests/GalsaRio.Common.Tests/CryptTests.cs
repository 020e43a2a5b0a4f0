using GalsaRio.Common.Crypt;
using GalsaRio.Common.Helpers.DeviceId;
using Xunit;

// Constants.DeviceIdHelper is process-wide: tests that set it must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalsaRio.Common.Tests
{
    public class CryptTests
    {
        [Fact]
        public void Aes256_RoundTripsWithTheDeviceKey_AndLeavesForeignTextAsIs()
        {
            new DeviceIdHelper();
            string encrypted = Aes256Crypt.EncryptString("pässwörd");

            Assert.StartsWith(Aes256Crypt.Prefix, encrypted);
            Assert.Equal("pässwörd", Aes256Crypt.DecryptString(encrypted));
            Assert.Equal("plain", Aes256Crypt.DecryptString("plain"));
            Assert.NotEqual(encrypted, Aes256Crypt.EncryptString("pässwörd", "another key of thirty-two chars!"));
        }

        [Fact]
        public void Rsa_DecryptsWithThePrivateKeyWhatThePublicKeyEncrypted()
        {
            var pair = RSAHelper.CreateKeyPair();
            Assert.Equal("secret", RSAHelper.Decrypt(pair.Item1, RSAHelper.Encrypt(pair.Item2, "secret")));
        }

        [Fact]
        public void HexAndSecureStrings_RoundTrip()
        {
            byte[] bytes = StringUtils.HexStringToByte("00A1ff");
            Assert.Equal(new byte[] { 0x00, 0xA1, 0xFF }, bytes);
            Assert.Equal("00A1FF", StringUtils.ByteToHexString(bytes));
            Assert.Equal("p@ss", SecureStringUtils.SecureStringToString(SecureStringUtils.StringToSecureString("p@ss")));
        }
    }
}
