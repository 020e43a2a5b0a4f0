/*
 * View model for one drive's trace window, showing every known item of that drive as one flat
 * observable list. The constructor loads any stored tree for the drive, then subscribes to
 * provider events; folderUpdated appends the updated folder's children. Rows are added
 * asynchronously through the WPF dispatcher, so collection changes run on the UI thread.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DorviVio.Desktop.UI.Support.Entity;
using DorviVio.Desktop.UI.Support.Provider;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DorviVio.Desktop.UI.Support.ViewModel
{
    #region SyncTraceViewModel
    public partial class SyncTraceViewModel
        : ObservableObject
    {
        private readonly SyncTraceDataProvider _dataProvider;
        private readonly string _driveId;

        public ObservableCollection<ItemViewModel> Items { get; } = new ObservableCollection<ItemViewModel>();

        public SyncTraceViewModel(SyncTraceDataProvider dataProvider, DriveEntity driveEntity)
        {
            _dataProvider = dataProvider;
            _driveId = driveEntity.Id;
            // Only the window's own drive is loaded here, if it is stored already.
            var drive = _dataProvider.Drives.FirstOrDefault(d => d.Drive.Id == driveEntity.Id);
            
            if (drive != null)
            {
                AddFolder(drive);
            }

            _dataProvider.driveAdded += DriveAdded;

            _dataProvider.folderUpdated += FolderUpdated;
        }

        /// <summary>
        /// Flattens depth-first in pre-order: each child's row is queued before its own children,
        /// so a folder row precedes its contents.
        /// </summary>
        private void AddFolder(FolderDataEntity folder)
        {
            foreach (var item in folder.Items)
            {
                Application.Current.Dispatcher.InvokeAsync(() => 
                    Items.Add(new ItemViewModel
                    {
                        Name = item.Name,
                        Url = item.Url,
                        Location = item.Location
                    })
                );

                if (item is FolderDataEntity subFolder)
                {
                    AddFolder(subFolder);
                }
            }
        }

        /// <summary>
        /// Only the folder's direct children are added, not their subfolders. Entries already shown
        /// are added again. Folders of other drives are left to their own windows.
        /// </summary>
        private void FolderUpdated(string driveId, FolderDataEntity folder)
        {
            if (driveId != _driveId)
                return;

            // The children are copied first, so the batch reflects the folder at event time.
            folder.Items.ToList().ForEach(item => {
                Application.Current.Dispatcher.InvokeAsync(() =>
                    Items.Add(new ItemViewModel
                    {
                        Name = item.Name,
                        Url = item.Url,
                        Location = item.Location
                    })
                );
            });
        }

        private void DriveAdded(DriveDataEntity drive)
        {
        }

        /// <summary>
        /// The toolkit generates an IsSyncing property that raises change notifications.
        /// </summary>
        [ObservableProperty]
        private bool _isSyncing;
    } 
    #endregion
}
