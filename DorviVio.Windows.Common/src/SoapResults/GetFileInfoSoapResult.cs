/*
 * Extends SoapResult with an ESFileInfo Result, hiding the base object Result.
 */
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetFileInfoSoapResult : SoapResult
    {
        public ESFileInfo Result { get; set; }
    }
}
