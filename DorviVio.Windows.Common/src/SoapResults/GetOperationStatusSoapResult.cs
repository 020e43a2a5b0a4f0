/*
 * Extends SoapResult with an OperationStatus Result, hiding the base object Result.
 */
using DorviVio.Windows.Common.EsShare2;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetOperationStatusSoapResult : SoapResult
    {
        public OperationStatus Result { get; set; }
    }
}
