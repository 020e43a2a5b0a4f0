/*
 * Supplies SOAP request parameters with a fixed timeout of zero.
 */
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.RequestParameters
{
    public class DefaultSoapRequestParameters : ISoapRequestParameters
    {
        public int Timeout => 0;
    }
}
