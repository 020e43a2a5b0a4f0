/*
 * Exception whose single constructor takes its message from LocaleStrings.Instance when the
 * instance is created.
 */
using DorviVio.Windows.Explorer.Resources;
using System;

namespace DorviVio.Windows.Explorer.Exceptions.FileActivity
{
    public class FileAlreadyInQueueException : Exception
    {
        public FileAlreadyInQueueException() 
            : base(LocaleStrings.Instance.StringFileAlreadyInQueueError) { }
    }
}
