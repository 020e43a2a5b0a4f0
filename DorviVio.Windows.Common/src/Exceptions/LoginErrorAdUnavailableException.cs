/*
 * Plain message-only exception that derives directly from Exception, not LoginErrorException, so
 * handlers catching that type miss it.
 */
using System;

namespace DorviVio.Windows.Common.Exceptions
{
    public class LoginErrorAdUnavailableException : Exception
    {
        public LoginErrorAdUnavailableException(string message) : base(message)
        {

        }

        public LoginErrorAdUnavailableException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
