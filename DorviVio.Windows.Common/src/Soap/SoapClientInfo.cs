/*
 * Pairs a service path with the SOAP client type used for it.
 */
using System;

namespace DorviVio.Windows.Common.Soap
{
    public class SoapClientInfo
    {
        public string Path { get; set; }
        public Type SoapClientType { get; set; }
    }
}
