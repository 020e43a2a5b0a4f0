/*
 * Exception for an invalid web service URL, with message and message-plus-inner constructors
 * passed straight to Exception.
 */
using System;

namespace DorviVio.Windows.Common.Exceptions
{
    public class InvalidWsUrlException : Exception
    {
        public InvalidWsUrlException ( String message ) : base (message)
        {
        }

        public InvalidWsUrlException ( String message , Exception innerException ) : base (message , innerException)
        {
        }

    }
}
