using System.Collections.Generic;
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.SoapResults
{
    /// <summary>
    /// Result of an external share with the three kinds of generated links.
    /// </summary>
    public class ShareExternalSoapResult: SoapResult
    {
        public List<string> Links { get; set; }
        public List<string> SingleLinks { get; set; }
        public List<string> ESSingleLinks { get; set; }
    }
}
