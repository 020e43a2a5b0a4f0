/*
 * Extends SoapResult with a list of UploadRequestExtended, hiding the base Result.
 */
using System.Collections.Generic;
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetUploadRequestsSoapResult: SoapResult
    {
        public List<UploadRequestExtended> Result { get; set; }
    }
}
