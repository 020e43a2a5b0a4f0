/*
 * Failure exception for file activity that also carries a Status and a free-form Result string;
 * both constructors set Status to Failed, and callers may overwrite either property afterwards.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using System;

namespace DorviVio.Windows.FileActivity.Exceptions.FileActivity
{
    public class FileActivityException : Exception
    {
        public string Result { get; set; }
        public FileActivityStatus Status { get; set; }

        public FileActivityException(string message) : base(message)
        {
            Status = FileActivityStatus.Failed;
        }
        public FileActivityException(string message, Exception innerException) : base(message, innerException)
        {
            Status = FileActivityStatus.Failed;
        }
    }
}
