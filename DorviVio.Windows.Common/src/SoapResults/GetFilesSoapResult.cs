/*
 * Extends SoapResult with a list of ESFileInfo and a nullable last event id.
 */
using System.Collections.Generic;
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetFilesSoapResult : SoapResult
    {
        public int? LastEventId { get; set; }
        public List<ESFileInfo> Result { get; set; }
    }
}
