/*
 * Extends SoapResult with a public array field of GetThumbnailInfoResultItem, hiding the base
 * Result.
 */
using DorviVio.Windows.Common.EsStorage;

namespace DorviVio.Windows.Common.SoapResults
{
    public class StorageGetThumbnailInfoSoapResult : SoapResult
    {
        public GetThumbnailInfoResultItem[] Result;
    }
}
