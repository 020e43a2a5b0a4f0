/*
 * Download failure exception with the three usual Exception constructors: no arguments, message
 * only, or message with an inner exception.
 */
using System;

namespace DorviVio.Windows.FileActivity.Exceptions.FileActivity
{
    public class FileDownloadException : Exception
    {
        public FileDownloadException() { }

        public FileDownloadException(string message) : base(message) { }

        public FileDownloadException(string message, Exception innerException) : base (message, innerException) { }
    }
}
