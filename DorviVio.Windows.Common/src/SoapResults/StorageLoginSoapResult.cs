/*
 * Its StorageLoginStatus Result hides the base object Result and starts as Unknown.
 */
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.SoapResults
{
    public class StorageLoginSoapResult : SoapResult
    {
        public StorageLoginSoapResult()
        {
            Result = StorageLoginStatus.Unknown;
        }

        public new StorageLoginStatus Result { get; set; }
    }
}
