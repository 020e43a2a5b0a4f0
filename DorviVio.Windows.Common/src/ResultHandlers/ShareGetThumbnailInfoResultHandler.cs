/*
 * Converts a share thumbnail info reply into a ShareGetThumbnailInfoSoapResult whose Result holds
 * the reply's ShareThumbnails, or whose error fields hold the server's code and messages.
 */
namespace DorviVio.Windows.Common.ResultHandlers
{
    public class ShareGetThumbnailInfoResultHandler : Soap.SoapResultHandler
    {
        public override SoapResults.SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResults.ShareGetThumbnailInfoSoapResult();

            var csResult = serverResponse as EsShare2.GetShareThumbnailInfoResult;
            if (csResult != null)
            {
                // A zero code with null ShareThumbnails takes the error branch, so ErrorCode stays
                // 0 while Result is unset.
                if (csResult.ResultCode == 0 && csResult.ShareThumbnails != null)
                    result.Result = csResult.ShareThumbnails;
                else
                {
                    result.ErrorCode = csResult.ResultCode;
                    result.ErrorMessage = csResult.ErrorMessage;
                    result.ErrorDetails = csResult.ErrorDetails;
                }
            }
            else
            {
                // Null or any other response type gets -10000, with its text form as the message.
                result.ErrorCode = -10000;
                result.ErrorMessage = serverResponse?.ToString() ?? "";
            }

            return result;
        }
    }
}
