/*
 * Warning-level exception that marks an aborted sync. Its message is always empty, and it can wrap
 * an inner exception.
 */
using GalsaRio.Log.Exceptions;
using System;

namespace DorviVio.Windows.Common.Exceptions
{
    public class SyncAbortException : WarningException
    {
        public SyncAbortException() : base("")
        {

        }

        public SyncAbortException(Exception innerException) : base("", innerException)
        {

        }
    }
}
