/*
 * Declares three login exceptions, each with message and message-plus-inner constructors. One
 * derives from LoginErrorException and sets IsShowSettings. The other two, for a required password
 * change and a locked account, derive directly from Exception.
 */
using System;

namespace DorviVio.Windows.Common.Exceptions
{
    public class LoginErrorShowSettingsException : LoginErrorException
    {
        /// <summary>
        /// Both constructors set IsShowSettings after the base constructor runs, so every instance
        /// carries the flag.
        /// </summary>
        public LoginErrorShowSettingsException ( String message ) : base (message)
        {
            IsShowSettings = true;
        }

        public LoginErrorShowSettingsException ( String message , Exception innerException ) : base (message , innerException)
        {
            IsShowSettings = true;
        }
    }

    /// <summary>
    /// Derives from Exception, not LoginErrorException, so a catch for LoginErrorException misses
    /// it; AccountLockedException behaves the same way.
    /// </summary>
    public class MustChangePasswordException : Exception
    {
        public MustChangePasswordException(String message)
            : base(message)
        {
        }

        public MustChangePasswordException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class AccountLockedException : Exception
    {
        public AccountLockedException ( String message )
            : base (message)
        {
        }

        public AccountLockedException ( String message , Exception innerException )
            : base (message , innerException)
        {
        }
    }
}
