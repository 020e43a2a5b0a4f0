/*
 * Login failure exception whose IsShowSettings flag starts false and can be changed only by
 * subclasses, since its setter is protected.
 */
using System;

namespace DorviVio.Windows.Common.Exceptions
{
    public class LoginErrorException : Exception
    {
        public bool IsShowSettings { get; protected set; }
        public LoginErrorException(string message) : base(message)
        {

        }

        public LoginErrorException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
