/*
 * Converts a thumbnail-info reply into a StorageGetThumbnailInfoSoapResult whose Result is the
 * reply's ThumbnailItems. A failed reply, or a code-0 reply without items, copies its code and
 * messages. Any other reply becomes error -10000 with the reply's text.
 */
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// The result handler of the storage-GetThumbnailInfo method.
    /// </summary>
    public class StorageGetThumbnailInfoResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            StorageGetThumbnailInfoSoapResult storageGetThumbnailInfoSoapResult = new StorageGetThumbnailInfoSoapResult();

            GetThumbnailInfoResult  result = serverResponse as GetThumbnailInfoResult;
            if (result != null)
            {
                // Code 0 with null ThumbnailItems takes the error branch and reports ErrorCode 0
                // with no Result.
                if (result.ResultCode == 0 && result.ThumbnailItems != null)
                {
                    storageGetThumbnailInfoSoapResult.Result = result.ThumbnailItems;
                }
                else
                {
                    storageGetThumbnailInfoSoapResult.ErrorCode = result.ResultCode;
                    storageGetThumbnailInfoSoapResult.ErrorMessage = result.ErrorMessage;
                    storageGetThumbnailInfoSoapResult.ErrorDetails = result.ErrorDetails;
                }
            }
            else
            {
                storageGetThumbnailInfoSoapResult.ErrorCode = -10000;
                // A null reply gives an empty message through the ?? fallback.
                storageGetThumbnailInfoSoapResult.ErrorMessage = serverResponse?.ToString() ?? "";
            }
            return storageGetThumbnailInfoSoapResult;
        }
    }
}
