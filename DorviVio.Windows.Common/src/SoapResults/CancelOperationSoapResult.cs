/*
 * Extends SoapResult with a boolean Result that hides the base object Result.
 */
namespace DorviVio.Windows.Common.SoapResults
{
    public class CancelOperationSoapResult: SoapResult
    {
        public bool Result { get; set; }
    }
}
