using System;

namespace GalsaRio.Common.Utils
{
    /// <summary>
    /// Converts between DateTime and Unix timestamps in seconds since 1970-01-01 UTC.
    /// </summary>
    public static class DateTimeUtil
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The UTC time of the timestamp.
        /// </summary>
        public static DateTime DateTimeFromUnixTimestamp(this long unixTimestamp)
        {
            return UnixEpoch.AddSeconds(unixTimestamp);
        }

        /// <summary>
        /// Whole seconds since the epoch; a Local or Unspecified time is taken as local time.
        /// </summary>
        public static long DateTimeToUnixTimestamp(this DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }
    }
}
