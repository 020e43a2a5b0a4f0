/*
 * Turns an int or a string into a short text fingerprint: SHA-1 over the UTF-8 bytes, then Base64,
 * with the padding removed and '/' swapped for '-'.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GalsaRio.Common
{
    public static class IntExtensions
    {
        /// <summary>
        /// The int is hashed through its ToString text, so a positive int and its decimal string
        /// give the same result.
        /// </summary>
        public static string ComputeHashSHA1(this int value)
        {
            using (var sha1 = SHA1.Create())
            {
                // A 20-byte SHA-1 digest is 28 Base64 characters ending in one '=', so the result
                // is 27 characters long; '+' is left as is.
                string hash = string.Join("", Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(value.ToString()))).TrimEnd('='));
                return hash.Replace('/', '-');
            }
        }
        public static string ComputeHashSHA1(this string value)
        {

            using (var sha1 = SHA1.Create())
            {
                string hash = string.Join("", Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(value))).TrimEnd('='));
                return hash.Replace('/', '-');
            }
        }
    }
}
