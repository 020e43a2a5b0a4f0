/*
 * Converts a reply listing users available for sharing into a list of UserToShareExtended. Result
 * is set to a non-null list on every path, so callers can enumerate it without a null check.
 */
using System.Collections.Generic;

using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetUsersToShareResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            GetUsersToShareSoapResult result = new GetUsersToShareSoapResult();

            if (serverResponse != null && typeof(GetUsersToShareResult).IsInstanceOfType(serverResponse))
            {
                GetUsersToShareResult getUsersToShareResult = serverResponse as GetUsersToShareResult;
                result.Result = new List<UserToShareExtended>();
                // Code 0 with a null user array still returns an empty list.
                if (getUsersToShareResult.ResultCode == 0)
                {
                    if(getUsersToShareResult.Result != null)
                    {
                        foreach (UserToShare user in getUsersToShareResult.Result)
                        {
                            result.Result.Add(new UserToShareExtended(user));
                        }
                    }                    
                }
                else
                {
                    // On failure the list stays empty alongside the copied error fields.
                    result.ErrorCode = getUsersToShareResult.ResultCode;
                    result.ErrorMessage = getUsersToShareResult.ErrorMessage;
                    result.ErrorDetails = getUsersToShareResult.ErrorDetails;                    
                }               
            }
            else
            {
                // Any other reply, null included, yields an empty list with no error fields set,
                // so it looks the same as a successful empty search.
                result.Result = new List<UserToShareExtended>();
            }

            return result;
        }
    }
}
