namespace DorviVio.Windows.Explorer.Utils
{
    /// <summary>
    /// Day phrases of the sync status texts, in the language those texts are written in.
    /// </summary>
    public static class LocalizationUtils
    {
        /// <summary>
        /// "yesterday" for one day back, otherwise "N days ago".
        /// </summary>
        public static string GetDateStringByRelativeDays(int days)
        {
            return days <= 1 ? "دیروز" : $"{days} روز پیش";
        }
    }
}
