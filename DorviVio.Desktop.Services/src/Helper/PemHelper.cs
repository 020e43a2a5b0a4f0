using DorviVio.Desktop.Services.Provider;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace DorviVio.Desktop.Services.Helper
{
    /// <summary>
    /// Turns RSA public keys between the CSP blob (Base64) the crypto provider makes and the PEM
    /// "PUBLIC KEY" text (X.509 SubjectPublicKeyInfo, Base64 in lines of 64) the server reads.
    /// </summary>
    public class PemHelper
    {
        const string PEM_HEADER = "-----BEGIN PUBLIC KEY-----";
        const string PEM_FOOTER = "-----END PUBLIC KEY-----";

        // DER of AlgorithmIdentifier { rsaEncryption (1.2.840.113549.1.1.1), NULL }
        static readonly byte[] RSA_ALGORITHM_ID = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };

        public string EncodePublicKey(string cspPublicKey)
        {
            RSAParameters parameters;
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportCspBlob(Convert.FromBase64String(cspPublicKey));
                parameters = rsa.ExportParameters(false);
            }

            var rsaPublicKey = Der(0x30, Der(0x02, DerInteger(parameters.Modulus)).Concat(Der(0x02, DerInteger(parameters.Exponent))).ToArray());
            var bitString = Der(0x03, new byte[] { 0x00 }.Concat(rsaPublicKey).ToArray());
            var publicKeyInfo = Der(0x30, RSA_ALGORITHM_ID.Concat(bitString).ToArray());

            var lines = Convert.ToBase64String(publicKeyInfo).Split(64);
            return string.Join("\n", new[] { PEM_HEADER }.Concat(lines).Concat(new[] { PEM_FOOTER }));
        }

        public RSACryptoServiceProvider DecodePublicKey(string pemPublicKey)
        {
            var base64 = string.Concat(pemPublicKey.Split('\r', '\n').Where(l => !l.StartsWith("-----")));
            using (var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(base64.Trim()))))
            {
                ReadTag(reader, 0x30);
                reader.ReadBytes(ReadTag(reader, 0x30));
                ReadTag(reader, 0x03);
                reader.ReadByte();
                ReadTag(reader, 0x30);
                var modulus = reader.ReadBytes(ReadTag(reader, 0x02)).SkipWhile(b => b == 0).ToArray();
                var exponent = reader.ReadBytes(ReadTag(reader, 0x02)).SkipWhile(b => b == 0).ToArray();

                var rsa = new RSACryptoServiceProvider();
                rsa.ImportParameters(new RSAParameters { Modulus = modulus, Exponent = exponent });
                return rsa;
            }
        }

        private static int ReadTag(BinaryReader reader, byte tag)
        {
            if (reader.ReadByte() != tag)
                throw new CryptographicException("Invalid PEM public key.");

            int length = reader.ReadByte();
            if (length > 0x80)
            {
                var count = length - 0x80;
                length = 0;
                for (var i = 0; i < count; i++)
                    length = (length << 8) | reader.ReadByte();
            }
            return length;
        }

        private static byte[] DerInteger(byte[] value)
        {
            value = value.SkipWhile(b => b == 0).ToArray();
            return (value[0] & 0x80) != 0 ? new byte[] { 0x00 }.Concat(value).ToArray() : value;
        }

        private static byte[] Der(byte tag, byte[] content)
        {
            byte[] length;
            if (content.Length < 0x80)
                length = new[] { (byte)content.Length };
            else if (content.Length <= 0xFF)
                length = new byte[] { 0x81, (byte)content.Length };
            else
                length = new byte[] { 0x82, (byte)(content.Length >> 8), (byte)content.Length };

            return new[] { tag }.Concat(length).Concat(content).ToArray();
        }
    }
}
