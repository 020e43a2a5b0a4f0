/*
 * Converts between SecureString and string, passing null through as null in both directions.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace GalsaRio.Common.Crypt
{
    public class SecureStringUtils
    {
        public static string? SecureStringToString(SecureString? value)
        {
            if (value == null)
            {
                return null;
            }
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                // The secret is copied into an unmanaged UTF-16 buffer and then into a managed
                // string.
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                // Zeroes and frees the unmanaged copy even when reading it throws.
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        public static SecureString? StringToSecureString(string? value)
        {
            if (value == null)
            {
                return null;
            }
            SecureString secureValue = new SecureString();
            foreach (char c in value)
            {
                secureValue.AppendChar(c);
            }
            // Made read-only so that receivers cannot append to or change the secret.
            secureValue.MakeReadOnly();
            return secureValue;
        }
    }
}
