/*
 * Extends SoapResult with a FileHashExtended Result, hiding the base object Result.
 */
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetFileHashSoapResult: SoapResult
    {
        public FileHashExtended Result { get; set; }
    }
}
