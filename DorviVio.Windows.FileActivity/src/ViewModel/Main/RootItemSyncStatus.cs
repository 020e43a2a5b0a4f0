/*
 * Holds the sync state of a root item: whether it is syncing, uploading or processing folders, its
 * progress, its current file path and action, and whether it was added to the sync files. Each
 * property reads and writes its own private field. Change notification comes from the PostSharp
 * and PropertyChanged attributes on the class, not from code in the setters.
 */
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class RootItemSyncStatus
    {
        private bool _isSyncing;
        private int _syncProgress;
        private bool _isProcessingFolders;
        private string _filePath;
        private string _action;
        public bool IsSyncing { get => _isSyncing; set => _isSyncing = value; }
        public int SyncProgress { get => _syncProgress; set => _syncProgress = value; }
        public bool IsProcessingFolders { get => _isProcessingFolders; set => _isProcessingFolders = value; }

        /// <summary>
        /// Get and set go through private helpers that read and write _filePath unchanged. Action
        /// does the same with _action.
        /// </summary>
        public string FilePath { get => GetProperFilePath(); set => SetProperFilePath(value); }

        public string Action { get => GetAction(); set => SetAction(value); }

        private string GetProperFilePath()
        {
            return _filePath;
        }

        private void SetProperFilePath(string value)
        {
            _filePath = value;
        }

        private string GetAction()
        {
            return _action;
        }

        private void SetAction(string value)
        {
            _action = value;
        }

        private bool _isUploading;

        public bool IsUploading { get => _isUploading; set => _isUploading = value; }

        private bool _hasAddedToSyncFiles;

        public bool HasAddedToSyncFiles { get => _hasAddedToSyncFiles; set => _hasAddedToSyncFiles = value; }
    }
}
