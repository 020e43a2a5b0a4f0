using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.FileActivity.Messages
{
    /// <summary>
    /// Sent when the program a file was opened with has finished with it: the item, whether the
    /// file was opened again, and the local file it left.
    /// </summary>
    public class FileFinishedMessage
    {
        public StorageItem StorageItem { get; }

        public bool IsFileReopen { get; }

        public string LocalPath { get; }

        public FileFinishedMessage(StorageItem storageItem, bool isFileReopen, string localPath)
        {
            StorageItem = storageItem;
            IsFileReopen = isFileReopen;
            LocalPath = localPath;
        }
    }
}
