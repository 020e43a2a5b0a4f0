/*
 * Exposes the Windows shell string comparison that orders embedded digit runs by numeric value.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.InteropServices.ComTypes;

namespace GalsaRio.Common.Wpf.Comparers
{
	[SuppressUnmanagedCodeSecurity]
	internal static class SafeNativeMethods
	{
		/// <summary>
		/// Returns negative, zero or positive; "file2" sorts before "file10".
		/// </summary>
		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern int StrCmpLogicalW(string psz1, string psz2);
	}
}
