/*
 * Turns a StorageVersionInfo array into StorageVersionInfoExtended items, keeping the array order.
 * Modified and Created are converted to local time, and the byte size gets a formatted display
 * string. Any other reply, null included, leaves Result unset.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.EsMobile;
using System.Linq;
using DorviVio.Windows.Common.Data;
using GalsaRio.Common.Utils;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetVersionsResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            GetVersionsSoapResult result = new GetVersionsSoapResult();
            if (serverResponse != null && serverResponse is StorageVersionInfo[])
            {
                result.Result = ((StorageVersionInfo[])serverResponse).ToList().ConvertAll((StorageVersionInfo svi) =>
                {
                    var ti = new StorageVersionInfoExtended(svi);
                    // Assigned after construction, so the local-time values are the ones kept;
                    // ToLocalTime treats a DateTime of unspecified kind as UTC.
                    ti.Modified = svi.Modified.ToLocalTime();
                    ti.Created = svi.Created.ToLocalTime();
                    // RealSize holds the text from FSUtil.FormatSize, while the raw size is left
                    // to the wrapped StorageVersionInfo.
                    ti.RealSize = FSUtil.FormatSize(svi.Size);

                    return ti;
                });
            }
            return result;
        }
    }
}
