/*
 * Holds the build timestamp as a UTC string constant and parses it once into a DateTime of Kind
 * Utc.
 */
using System;

namespace GalsaRio
{

    public static class BuildDate
    {
        public const string BuildDateString = "2025-04-24T02:40:23.5083219Z";
        public static readonly DateTime BuildDateUtc = DateTime.Parse(BuildDateString, null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
    }
}
