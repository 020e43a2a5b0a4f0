/*
 * Unifies the yes/no replies of six services into one YesNoSoapResult. The reply is tested against
 * each service's own YesNoResult type in turn, and the first match is copied field by field into a
 * new result that replaces the default built up front.
 */
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
	/// <summary>
	///  Result handler of SOAP function which return EsStorage.YesNoResult
	/// </summary>
    public class YesNoResultHandler : SoapResultHandler
	{
        public override SoapResult HandleResult(object serverResponse)
        {
            // An unknown reply type or null falls through every check and returns this default:
            // the wrong-response error (-10000) with Result at its default.
            YesNoSoapResult retYes = GetWrongSoapResult(new YesNoSoapResult(), serverResponse);

            // Types with the same name in different service namespaces are unrelated types, so
            // each one needs its own test, and the order of the tests decides which branch runs.
            if (serverResponse is EsStorage.YesNoResult)
            {
                // The as conversion cannot give null here because the is test has just matched.
                EsStorage.YesNoResult yesNoResult = serverResponse as EsStorage.YesNoResult;
                // A new object replaces the default, so none of the default's fields carry over
                // into a matched reply.
                retYes = new YesNoSoapResult
                {
                    ErrorCode = yesNoResult.ResultCode,
                    ErrorMessage = yesNoResult.ErrorMessage,
                    ErrorDetails = yesNoResult.ErrorDetails,
                    Result = yesNoResult.Result
                };
            }
            else if (serverResponse is EsShare2.YesNoResult)
            {
                EsShare2.YesNoResult yesNoResult = serverResponse as EsShare2.YesNoResult;
                // Share replies map the same four fields as storage replies, including Result.
                retYes = new YesNoSoapResult
                {
                    ErrorCode = yesNoResult.ResultCode,
                    ErrorMessage = yesNoResult.ErrorMessage,
                    ErrorDetails = yesNoResult.ErrorDetails,
                    Result = yesNoResult.Result
                };
            }
            else if (serverResponse is EsHistory.YesNoResult)
            {
                EsHistory.YesNoResult yesNoResult = serverResponse as EsHistory.YesNoResult;
                // History replies also copy Result along with the code and messages.
                retYes = new YesNoSoapResult
                {
                    ErrorCode = yesNoResult.ResultCode,
                    ErrorMessage = yesNoResult.ErrorMessage,
                    ErrorDetails = yesNoResult.ErrorDetails,
                    Result = yesNoResult.Result
                };
            }
            else if (serverResponse is Backups.YesNoResult)
            {
                Backups.YesNoResult yesNoResult = serverResponse as Backups.YesNoResult;
                // Backup replies are the last type whose Result is copied.
                retYes = new YesNoSoapResult
                {
                    ErrorCode = yesNoResult.ResultCode,
                    ErrorMessage = yesNoResult.ErrorMessage,
                    ErrorDetails = yesNoResult.ErrorDetails,
                    Result = yesNoResult.Result
                };
            }
            else if (serverResponse is EsWorkflows.YesNoResult)
            {
                // This reply and the track-changes one carry no Result, so only the codes are copied.
                EsWorkflows.YesNoResult yesNoResult = serverResponse as EsWorkflows.YesNoResult;
                retYes = new YesNoSoapResult
                {
                    ErrorCode = yesNoResult.ResultCode,
                    ErrorMessage = yesNoResult.ErrorMessage,
                    ErrorDetails = yesNoResult.ErrorDetails
                };
            }
            else if (serverResponse is EsTrackChanges.YesNoResult)
            {
                EsTrackChanges.YesNoResult yesNoResult = serverResponse as EsTrackChanges.YesNoResult;
                retYes = new YesNoSoapResult
                {
                    ErrorCode = yesNoResult.ResultCode,
                    ErrorMessage = yesNoResult.ErrorMessage,
                    ErrorDetails = yesNoResult.ErrorDetails
                };
            }

            // Returns either the default or the single branch result that matched.
            return retYes;
        }
    }
}
