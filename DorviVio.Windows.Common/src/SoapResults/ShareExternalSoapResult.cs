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

        /// <summary>
        /// The share failed and no link came back.
        /// </summary>
        public bool HasError => ErrorCode != 0 && !(Links?.Count > 0);

        /// <summary>
        /// The server reported an error, yet links came back: some items were shared.
        /// </summary>
        public bool HasWarning => ErrorCode != 0 && Links?.Count > 0;

        public bool HasSuccess => ErrorCode == 0;
    }
}
