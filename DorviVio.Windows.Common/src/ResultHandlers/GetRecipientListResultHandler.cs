/*
 * Builds a GetUsersToShareSoapResult from either a recipient-list reply or a users-from-group
 * reply, wrapping each returned user in a UserToShareExtended.
 */
using System.Collections.Generic;
using System.Linq;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// class GetRecipientListResultHandler
    /// </summary>
    public class GetRecipientListResultHandler : Soap.SoapResultHandler
    {
        /// <inheritdoc cref="Soap.SoapResultHandler.HandleResult"/>
        public override SoapResult HandleResult(object serverResponse)
        {
            var res = new GetUsersToShareSoapResult();

            // Only those two exact runtime types qualify, because GetType is compared directly
            // rather than tested with is. Subclasses of either type take the else branch and get
            // an empty list.
            if ((typeof(EsShare2.GetRecipientListResult) == serverResponse.GetType() ||
                 typeof(EsShare2.GetUsersFromGroupResult) == serverResponse.GetType()))
            {
                // Both reply types are read through the common ESResult base for the code and
                // error fields, while the exact type decides which Result array is taken.
                var result = (EsShare2.ESResult) serverResponse;
                var resultData = typeof(EsShare2.GetRecipientListResult) == serverResponse.GetType() ? ((EsShare2.GetRecipientListResult)serverResponse).Result : ((EsShare2.GetUsersFromGroupResult)serverResponse).Result;
                // Result is set to an empty list before the code is checked, so callers get a
                // non-null list on error as well.
                res.Result = new List<UserToShareExtended>();
                if (result.ResultCode == 0)
                {
                    // A null array leaves the list empty.
                    resultData?.ToList().ForEach(u => res.Result.Add(new UserToShareExtended(u)));
                }
                else
                {
                    res.ErrorCode = result.ResultCode;
                    res.ErrorMessage = result.ErrorMessage;
                    res.ErrorDetails = result.ErrorDetails;
                }
            }
            else
                res.Result = new List<UserToShareExtended>();

            return res;
        }
    }
}
