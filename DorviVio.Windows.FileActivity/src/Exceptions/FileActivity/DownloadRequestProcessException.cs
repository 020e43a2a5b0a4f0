/*
 * Exception that carries a DownloadFileResult alongside its message, so a catcher can inspect the
 * result that came with the failed download request.
 */
using DorviVio.Windows.Common.SoapResults;
using System;

namespace DorviVio.Windows.FileActivity.Exceptions.FileActivity
{
    public class DownloadRequestProcessException : Exception
    {
        /// <summary>
        /// Set only by the constructors, and may be null if the caller passes null.
        /// </summary>
        public DownloadFileResult Result { get; }
        public DownloadRequestProcessException(string message, DownloadFileResult downloadResult) : base(message)
        {            
            Result = downloadResult;
        }
        public DownloadRequestProcessException(string message, DownloadFileResult downloadResult, Exception innerException) : base(message, innerException)
        {            
            Result = downloadResult;
        }
    }
}
