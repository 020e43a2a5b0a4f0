/*
 * Exception that carries a result value and the SOAP result it came from. The result value also
 * serves as the exception message.
 */
using System;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.Exceptions
{
    public class ProcessResultException : Exception
    {
        public ProcessResultException(String resultValue, SoapResult soapResult) : base(resultValue)
        {
            this.ResultValue = resultValue;
            this.SoapResult = soapResult;
        }

        public ProcessResultException(String resultValue, SoapResult soapResult, Exception innerException)
            : base(resultValue, innerException)
        {
            this.ResultValue = resultValue;
            this.SoapResult = soapResult;
        }

        /// <summary>
        /// Matches Message at construction, but it is settable, so later assignments can make the
        /// two differ.
        /// </summary>
        public string ResultValue { get; set; }

        public SoapResult SoapResult { get; set; }
    }
}
