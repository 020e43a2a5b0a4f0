/*
 * Holds the state for a share-files window: a copy of the given files in an observable collection
 * for binding, and a save command wrapped in a Telerik DelegateCommand.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.ShareFiles
{
    public class ShareFilesWindowState
    {
        public ObservableCollection<StorageItem> Files { get; private set; }
        public ICommand SaveCommand { get; private set; }

        public ShareFilesWindowState(IList<StorageItem> files)
        {
            // The ObservableCollection constructor copies the items, so adding or removing entries
            // here leaves the caller's list unchanged.
            Files = new ObservableCollection<StorageItem>(files);
            SaveCommand = new DelegateCommand(Save);
        }


        private void Save(object parameter)
        {
        }
    }


}
