/*
 * Extends SoapResult with a list of StorageVersionInfoExtended, hiding the base Result.
 */
using System.Collections.Generic;
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetVersionsSoapResult : SoapResult
    {
        public List<StorageVersionInfoExtended> Result { get; set; }
    }
}
