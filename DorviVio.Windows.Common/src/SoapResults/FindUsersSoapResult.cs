/*
 * Extends SoapResult with a list of UserData as its Result, hiding the base Result.
 */
using System.Collections.Generic;
using DorviVio.Windows.Common.EsShare;

namespace DorviVio.Windows.Common.SoapResults
{
    public class FindUsersSoapResult: SoapResult
    {
        public List<UserData> Result { get; set; }
    }
}
