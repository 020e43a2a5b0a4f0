/*
 * Exception type that holds only a message and an optional inner cause, and adds no state of its
 * own.
 */
using System;

namespace DorviVio.Windows.Common.Exceptions
{
    public class GenericFileSyncError : Exception
    {
        public GenericFileSyncError(string message) : base(message)
        {
        }

        public GenericFileSyncError(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
