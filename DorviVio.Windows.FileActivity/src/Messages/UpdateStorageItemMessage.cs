using DorviVio.Windows.FileActivity.ViewModel.Main;
using System;

namespace DorviVio.Windows.FileActivity.Messages
{
    public class UpdateStorageItemMessage
    {
        /// <summary>
        /// These markers go in OldName; the three-argument constructor can put a real old name
        /// there instead.
        /// </summary>
        public const string NEW_FOLDER_ACTION = "___CREATE_NEW_FOLDER___";
        public const string UPDATE_ACTION = "___UPDATE_STORAGE_ITEM___";
        public const string DELETE_ACTION = "___DELETE_STORAGE_ITEM___";
        /// <summary>
        /// Referenced instance of StorageItem, properties auto updated on refresh. Already contains new data, old data might be specified in OldName
        /// </summary>
        public StorageItem StorageItem { get; set; }
        /// <summary>
        /// Action for Ui to execute after UpdateStorageItemMessage received
        /// </summary>
        public Action<StorageItem> Action { get; set; }
        /// <summary>
        /// Old name of folder/file/metadatakeyname
        /// </summary>
        public string OldName { get; set; } = UPDATE_ACTION;
        /// <summary>
        /// True if call local list update
        /// </summary>
        public bool? IsNeedRefresh { get; set; } = false;

        /// <summary>
        /// Without an action or old name, the message counts as a plain update.
        /// </summary>
        public UpdateStorageItemMessage(StorageItem storageItem) : this(storageItem, null, UPDATE_ACTION) { }
        public UpdateStorageItemMessage(StorageItem storageItem, Action<StorageItem> action) : this(storageItem, action, UPDATE_ACTION) { }
        public UpdateStorageItemMessage(StorageItem storageItem, Action<StorageItem> action, string oldName)
        {            
            StorageItem = storageItem;
            Action = action;
            OldName = oldName;
        }
    }
}
