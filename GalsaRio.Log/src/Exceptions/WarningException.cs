/*
 * Marks an exception as a warning, so the logger writes it at Warn level with only its type and
 * message.
 */
using System;

namespace GalsaRio.Log.Exceptions
{
    public class WarningException : Exception
    {
        public WarningException(string message)
            : base(message)
        {
        }

        public WarningException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
