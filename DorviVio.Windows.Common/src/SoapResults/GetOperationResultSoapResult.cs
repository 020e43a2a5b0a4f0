/*
 * Extends SoapResult with a GetOperationResultResult, hiding the base object Result.
 */
using DorviVio.Windows.Common.EsShare2;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetOperationResultSoapResult : SoapResult
    {
        public GetOperationResultResult Result { get; set; }
    }
}
