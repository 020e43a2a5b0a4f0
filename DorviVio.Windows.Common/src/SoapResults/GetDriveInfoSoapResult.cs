/*
 * Extends SoapResult with a DriveInfo Result, hiding the base object Result.
 */
using DorviVio.Windows.Common.EsStorage;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetDriveInfoSoapResult : SoapResult
    {
        public DriveInfo Result { get; set; }
    }
}
