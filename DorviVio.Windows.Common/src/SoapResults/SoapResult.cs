/*
 * Base result for SOAP calls, holding an error code, message and details, an optional operation
 * id, an invalid-URL flag and an untyped Result. IsSuccess is computed and is true only while
 * ErrorCode is 0, the value the constructor sets.
 */
using System;
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.SoapResults
{
    public class SoapResult
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorDetails { get; set; }
        public Guid? OperationId { get; set; }
        public bool IsSuccess => ErrorCode == 0;
        public bool IsInvalidWsUrl { get; set; }

        public SoapResult()
        {
            ErrorCode = 0;
        }

        public object Result { get; set; }

        public override string ToString()
        {
            return this.EsOptionsPropertiesToString();
        }
    }

}
