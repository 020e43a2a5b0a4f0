/*
 * Builds a list of UserData from a user-search reply. An array reply is taken as it is. A string
 * reply is split on semicolons into a status, a mode and then name pairs, and each pair becomes
 * one entry.
 */
using System.Collections.Generic;
using System.Linq;

using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// SOAP handler for function FindUsers.
    /// </summary>
    public class FindUsersSoapHandler : SoapResultHandler
	{
        public override SoapResult HandleResult(object serverResponse)
        {
            FindUsersSoapResult result = new FindUsersSoapResult();

            // An array reply fills Result directly, with no status check.
            if (serverResponse != null && serverResponse is UserData[])
            {
                result.Result = ((UserData[])serverResponse).ToList();
            }
            else if (serverResponse != null && serverResponse is string)
            {
                List<UserData> userList = new List<UserData>();
                string[] stringResult = (serverResponse as string).Split(";".ToCharArray());
                // Only status "1" produces entries; any other status leaves the list empty.
                if (stringResult[0] == "1")
                {
                    // In mode "2" each entry uses a blank full name or user name to fall back to
                    // the field before it. A missing field after the final pair counts as blank.
                    if (stringResult[1] == "2")
                    {
                        // The loop needs both fields of a pair, so an odd trailing field is
                        // dropped, and the user name is read from the first field of the next
                        // pair. For "1;2;a;A;b;B" the entries are {A, b} and then {B, B}, where
                        // the last user name falls back to "B".
                        for (int index = 2; index + 1 < stringResult.Length; index += 2)
                        {
                            userList.Add(new UserData
                            {
                                Fullname = (!string.IsNullOrEmpty(stringResult[index + 1]) ? stringResult[index + 1] : stringResult[index]),
                                Username = (index + 2 < stringResult.Length && !string.IsNullOrEmpty(stringResult[index + 2]) ? stringResult[index + 2] : stringResult[index + 1])
                            });
                        }
                    }
                    else if (stringResult[1] == "1")
                    {
                        for (int index = 2; index + 1 < stringResult.Length; index += 2)
                        {
                            // Mode "1" skips any pair whose first field is blank. For example,
                            // "1;1;;X;c;C" yields only {C, C}.
                            if (!string.IsNullOrEmpty(stringResult[index]))
                            {
                                userList.Add(new UserData
                                {
                                    Fullname = (!string.IsNullOrEmpty(stringResult[index + 1]) ? stringResult[index + 1] : stringResult[index]),
                                    Username = (index + 2 < stringResult.Length && !string.IsNullOrEmpty(stringResult[index + 2]) ? stringResult[index + 2] : stringResult[index + 1])
                                });
                            }
                        }
                    }
                    else if (stringResult[1] == "0")
                    {
                        result.Result = null;
                    }
                }
                // For any string reply Result ends as this list. The list is empty unless the
                // status is "1" and the mode is "1" or "2".
                result.Result = userList;
            }
            return result;
        }
    }
}
