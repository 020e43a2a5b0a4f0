/*
 * Extends SoapResult with a nullable Guid token and a server key string.
 */
using System;

namespace DorviVio.Windows.Common.SoapResults
{
    public class CreateSessionSoapResult : SoapResult
    {
        public Guid? Token { get; set; }
        public string ServerKey { get; set; }
    }
}
