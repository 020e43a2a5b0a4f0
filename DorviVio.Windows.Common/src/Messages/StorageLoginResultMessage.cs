/*
 * Message exposing a StorageInfo as Drive, set once from the storageInfo argument.
 */
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.Messages
{
    public class StorageLoginResultMessage
    {
        public StorageInfo Drive { get; private set; }

        public StorageLoginResultMessage(StorageInfo storageInfo)
        {
            Drive = storageInfo;
        }
    }
}
