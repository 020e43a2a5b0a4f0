/*
 * Extends SoapResult with a boolean Result, hiding the base object Result.
 */
namespace DorviVio.Windows.Common.SoapResults
{
    public class YesNoSoapResult: SoapResult
    {
        public bool Result { get; set; }
    }
}
