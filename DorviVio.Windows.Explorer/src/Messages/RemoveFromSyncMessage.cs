/*
 * Message carrying a storage item to remove from sync; the constructor sets the item once.
 */
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.Messages
{
    public class RemoveFromSyncMessage
    {
        public StorageItem StorageItem { get; private set; }
        public RemoveFromSyncMessage(StorageItem storageItem)
        {
            StorageItem = storageItem;
        }
    }
}
