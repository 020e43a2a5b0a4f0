namespace GalsaRio.Common.Utils
{
    /// <summary>
    /// File system helpers; this piece formats sizes for display.
    /// </summary>
    public static partial class FSUtil
    {
        private static readonly string[] sSizeUnits = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Size in the largest unit that keeps it at 1 or more, with up to two decimals, e.g.
        /// 1536 gives "1.5 KB".
        /// </summary>
        public static string FormatSize(long bytes)
        {
            double size = bytes;
            int unit = 0;
            while (size >= 1024 && unit < sSizeUnits.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:0.##} {1}", size, sSizeUnits[unit]);
        }
    }
}
