using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.FileActivity.Messages
{
    /// <summary>
    /// Holds the same StorageItem instance the UI shows, so a receiver updates that item directly.
    /// </summary>
    public class UpdateOverlayMessage
    {
        /// <summary>
        /// Referenced instance of StorageItem, overlay icon will be updated to this item in ui
        /// </summary>
        public StorageItem StorageItem { get; private set; }
        public UpdateOverlayMessage(StorageItem storageItem)
        {            
            StorageItem = storageItem;
        }
    }
}
