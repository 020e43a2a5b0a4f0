using System;
using System.IO;
using System.Security.Cryptography;

namespace GalsaRio.Common.Utils
{
    /// <summary>
    /// MD5 hashes of local files, Base64-encoded as the server and the Content-MD5 header carry
    /// them: of a whole file, of a byte range (feeding a whole-file hasher part by part), and the
    /// custom hash built from the hashes of fixed-size parts.
    /// </summary>
    public static class HashUtil
    {
        private const int BUFFER_SIZE = 81920;

        /// <summary>
        /// The MD5 of the whole file.
        /// </summary>
        public static string ComputeEntireFileHash(string filePath)
        {
            using (var md5 = MD5.Create())
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return Convert.ToBase64String(md5.ComputeHash(stream));
            }
        }

        /// <summary>
        /// The MD5 of the concatenated MD5s of the file's parts of partSize bytes (the last part
        /// may be shorter); an empty file has no parts and gives the MD5 of nothing.
        /// </summary>
        public static string ComputeCustomFileHash(string filePath, int partSize)
        {
            using (var md5 = MD5.Create())
            using (var parts = MD5.Create())
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var buffer = new byte[partSize];
                int read;
                while ((read = ReadFull(stream, buffer)) > 0)
                {
                    var partHash = md5.ComputeHash(buffer, 0, read);
                    parts.TransformBlock(partHash, 0, partHash.Length, partHash, 0);
                }
                parts.TransformFinalBlock(new byte[0], 0, 0);
                return Convert.ToBase64String(parts.Hash);
            }
        }

        /// <summary>
        /// The MD5 of the bytes from pBegin up to pEnd (pEnd -1: to the end of the stream). The
        /// same bytes go into md5hasher (made when null), which is finished when the range reaches
        /// the end of the stream, so ranges passed in file order build the whole file's MD5.
        /// </summary>
        public static string ComputeFileHash(Stream stream, long pBegin, long pEnd, ref MD5 md5hasher)
        {
            if (md5hasher == null)
            {
                md5hasher = MD5.Create();
            }
            var end = pEnd < 0 || pEnd > stream.Length ? stream.Length : pEnd;

            using (var md5 = MD5.Create())
            {
                var buffer = new byte[BUFFER_SIZE];
                stream.Seek(pBegin, SeekOrigin.Begin);
                var position = pBegin;
                while (position < end)
                {
                    var read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, end - position));
                    if (read <= 0)
                    {
                        break;
                    }
                    md5.TransformBlock(buffer, 0, read, buffer, 0);
                    md5hasher.TransformBlock(buffer, 0, read, buffer, 0);
                    position += read;
                }
                md5.TransformFinalBlock(buffer, 0, 0);
                if (end == stream.Length)
                {
                    md5hasher.TransformFinalBlock(buffer, 0, 0);
                }
                return Convert.ToBase64String(md5.Hash);
            }
        }

        private static int ReadFull(Stream stream, byte[] buffer)
        {
            var total = 0;
            int read;
            while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }
            return total;
        }
    }
}
