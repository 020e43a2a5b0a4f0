/*
 * Adds a prompt message string to the fields of EventIdSoapResult.
 */
namespace DorviVio.Windows.Common.SoapResults
{
    public class DeleteSoapResult :EventIdSoapResult
    {
        public string PromptMessage { get; set; }
    }
}
