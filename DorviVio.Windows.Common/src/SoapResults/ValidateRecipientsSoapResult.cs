/*
 * Extends SoapResult with a list of RecipientResult, hiding the base Result.
 */
using System.Collections.Generic;
using DorviVio.Windows.Common.EsShare2;

namespace DorviVio.Windows.Common.SoapResults
{
    public class ValidateRecipientsSoapResult: SoapResult
    {
        public List<RecipientResult> Result { get; set; }
    }
}
