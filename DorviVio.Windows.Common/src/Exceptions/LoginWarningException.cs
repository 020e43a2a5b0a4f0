/*
 * Subclass that adds nothing, so handlers catching LoginErrorException also receive it; catch it
 * first to tell the two apart.
 */
namespace DorviVio.Windows.Common.Exceptions
{
    public class LoginWarningException : LoginErrorException
    {
        public LoginWarningException(string message) : base(message)
        {

        }

        public LoginWarningException(string message, System.Exception innerException) : base(message, innerException)
        {

        }
    }
}
