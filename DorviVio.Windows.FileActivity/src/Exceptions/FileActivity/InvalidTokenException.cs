/*
 * Exception that carries only a message and has no inner-exception constructor.
 */
using System;
namespace DorviVio.Windows.FileActivity.Exceptions.FileActivity
{
    public class InvalidTokenException : Exception
    {
        public InvalidTokenException(string message) : base(message)
        {
        }
    }
}
