/*
 * Extends SoapResult with a list of UserToShareExtended, hiding the base Result.
 */
using System.Collections.Generic;
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetUsersToShareSoapResult: SoapResult
    {
        public List<UserToShareExtended> Result { get; set; }
    }
}
