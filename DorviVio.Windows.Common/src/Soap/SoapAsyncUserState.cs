/*
 * Carries the outcome of an asynchronous SOAP call, either a Result or an Error, plus an initially
 * unsignaled event for waiting on completion.
 */
using System;
using System.Threading;

namespace DorviVio.Windows.Common.Soap
{
    public class SoapAsyncUserState
    {
        public ManualResetEvent WaitHandler { get; private set; }
        public object Result { get; set; }
        public Exception Error { get; set; }

        public SoapAsyncUserState()
        {
            WaitHandler = new ManualResetEvent(false);
        }
    }
}
