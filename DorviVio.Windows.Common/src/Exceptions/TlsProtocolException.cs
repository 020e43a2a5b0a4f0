/*
 * Exception for a TLS protocol failure, with the standard constructor set. The protected
 * constructor passes SerializationInfo and StreamingContext to Exception so instances can be
 * deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Exceptions
{
    public class TlsProtocolException : Exception
    {
        public TlsProtocolException ()
        {
        }

        public TlsProtocolException ( String message ) : base (message)
        {
        }

        public TlsProtocolException ( String message , Exception innerException ) : base (message , innerException)
        {
        }

        protected TlsProtocolException ( SerializationInfo info , StreamingContext context ) : base (info , context)
        {
        }
    }
}
