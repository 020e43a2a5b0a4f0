/*
 * Holds only an int Result and, unlike the other results, does not derive from SoapResult.
 */
namespace DorviVio.Windows.Common.SoapResults
{
    public class IntegerSoapResult
    {
        public int Result { get; set; }
    }
}
