/*
 * Extends SoapResult with a single settable property that holds a ValidateNameResult.
 */
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Common.SoapResults
{
    public class ValidateNameSoapResult : SoapResult
    {
        #region Properties

        public ValidateNameResult Result { get; set; }

        #endregion
    }
}
