/*
 * Extends SoapResult with a string Result, hiding the base object Result.
 */
namespace DorviVio.Windows.Common.SoapResults
{
    public class StringSoapResult: SoapResult
    {
        public string Result { get; set; }
    }
}
