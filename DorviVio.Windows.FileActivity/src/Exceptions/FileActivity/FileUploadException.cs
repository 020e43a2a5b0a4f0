/*
 * Upload failure exception whose settable properties record a network-error flag, a numeric result
 * code and an UploadFileResultErrorCase; the constructors leave all three at their defaults.
 */
using DorviVio.Windows.Common.SoapResults;
using System;

namespace DorviVio.Windows.FileActivity.Exceptions.FileActivity
{
    public class FileUploadException : Exception
    {
        public bool IsNetworkError { get; set; }

        public int ResultCode { get; set; }

        public UploadFileResultErrorCase ErrorCase { get; set; }

        public FileUploadException() { }

        public FileUploadException(string message) : base(message) { }

        public FileUploadException(string message, Exception innerException) : base(message, innerException) { }


    }
}
