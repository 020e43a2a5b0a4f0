/*
 * Extends SoapResult with a public array field of GetShareThumbnailItemResult, hiding the base
 * Result.
 */
using DorviVio.Windows.Common.EsShare2;

namespace DorviVio.Windows.Common.SoapResults
{
    public class ShareGetThumbnailInfoSoapResult : SoapResult
    {
        public GetShareThumbnailItemResult[] Result;
    }
}
