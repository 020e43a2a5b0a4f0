/*
 * Message carrying a storage item to add to sync; the constructor sets the item once.
 */
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.Messages
{
    public class AddToSyncMessage
    {
        public StorageItem StorageItem { get; private set; }
        public AddToSyncMessage(StorageItem storageItem)
        {
            StorageItem = storageItem;
        }
    }
}
