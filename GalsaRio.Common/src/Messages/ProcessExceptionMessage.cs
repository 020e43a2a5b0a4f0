/*
 * Message pairing an exception with the object it came from.
 */
using System;

namespace GalsaRio.Common.Messages
{
    public class ProcessExceptionMessage
    {
        public object Source { get; set; }
        public Exception Exception { get; set; }
    }
}
