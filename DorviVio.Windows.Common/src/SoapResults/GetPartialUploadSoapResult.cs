/*
 * Extends SoapResult with a list of PartialUploadFileInfo as Result, hiding the base Result.
 */
using System.Collections.Generic;
using DorviVio.Windows.Common.EsStorage;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetPartialUploadSoapResult : SoapResult
    {
        public List<PartialUploadFileInfo> Result { get; set; }
    }
}
