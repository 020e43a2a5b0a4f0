/*
 * Extends SoapResult with a nullable long Result, hiding the base object Result.
 */
namespace DorviVio.Windows.Common.SoapResults
{
    public class FolderSizeSoapResult: SoapResult
    {
        public long? Result { get; set; }
    }
}
