/*
 * Maps a folder-size reply into a GuidSoapResult, copying its result code, error fields and
 * Result.
 */
namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// Class GuidResultHandler - handles results wich contain a guid. Usually a operation id. 
    /// </summary>
    public class GuidResultHandler : Soap.SoapResultHandler
    {
        /// <inheritdoc cref="Soap.SoapResultHandler.HandleResult"/>
        public override SoapResults.SoapResult HandleResult(object serverResponse)
        {
            var result = new SoapResults.GuidSoapResult();

            // For any other response, null included, the handler returns the GuidSoapResult
            // created above, with every field at its default.
            if (serverResponse is EsStorage.GetFolderSizeResult)
            {
                var fsResult = serverResponse as EsStorage.GetFolderSizeResult;
                // A new instance replaces the default one so that all four fields are set in one
                // initializer; the code is copied as is, whether zero or not.
                result = new SoapResults.GuidSoapResult()
                {
                    ErrorCode = fsResult.ResultCode,
                    ErrorMessage = fsResult.ErrorMessage,
                    ErrorDetails = fsResult.ErrorDetails,
                    Result = fsResult.Result
                };
            }

            return result;
        }
    }
}
