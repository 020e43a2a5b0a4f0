/*
 * Adds an array of success item strings to the yes/no boolean result.
 */
namespace DorviVio.Windows.Common.SoapResults
{
    public class PartialYesNoSoapResult: YesNoSoapResult
    {
        public string[] SuccessItems { get; set; }
    }
}
