/*
 * Extends SoapResult with a list of FilePropertyExtended, hiding the base Result.
 */
using System.Collections.Generic;
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetFileListSoapResult: SoapResult
    {
        public List<FilePropertyExtended> Result { get; set; }
    }
}
