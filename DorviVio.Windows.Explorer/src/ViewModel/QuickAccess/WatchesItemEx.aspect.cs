/*
 * Presents one watched file or folder for display by pairing its change-tracking record
 * (TrackItem) with its stored entry (StorageItem). Display strings are read straight from the
 * track item. Change and change-type texts are looked up in dictionaries built from the
 * application's TrackChangesActions and TrackChangesTypes resources, and StorageItem.IsFolder
 * picks the folder or the file wording. The constructor stores both objects, copies the track
 * item's id onto the stored item and starts loading the icon. The description dictionaries are
 * rebuilt from resources on every access, so they need a running WPF Application that holds those
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.FileWatch;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
    /// <summary>
    /// Both weavers add change notification to the public properties, and the computed ones marked
    /// DoNotNotify and IgnoreAutoChangeNotification are left out of it.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class WatchesItemEx : IFolderColumnComparer
    {
        private bool _IsSelected = false;
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                _IsSelected = value;
            }
        }

        /// <summary>
        /// Title, Drive and Location read through to the track item on each get and are null when
        /// it is null, while IsFolder falls back to false.
        /// </summary>
        public string Title
        {
            get
            {
                return TrackItem?.fileName;
            }
        }
        public bool IsFolder
        {
            get
            {
                return TrackItem?.isDirectory ?? false;
            }
        }
        public string Drive
        {
            get
            {
                return TrackItem?.DriveInfo?.Name;
            }
        }
        public string Location
        {
            get
            {
                return TrackItem?.Location;
            }
        }
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string Changes
        {
            get
            {
                // Maps each recorded action to its description and joins them with ", ", so two
                // actions give "descA, descB". The table is chosen by StorageItem.IsFolder, not by
                // TrackItem.isDirectory, and each lookup rebuilds the table from resources.
                return string.Join(", ", (IEnumerable<string>)TrackItem?.Actions.ToList().ConvertAll(a => StorageItem.IsFolder ? sTrackChangesActionDescrFolder[a] : sTrackChangesActionDescrFile[a]));
            }
        }
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string ChangesType
        {
            get
            {
                // With no track item this returns null rather than a description.
                if (TrackItem == null)
                    return TrackItem?.TrackType.ToString();

                // As in Changes, the stored item decides between folder and file wording.
                if (StorageItem.IsFolder)
                {
                    return sTrackChangesTypeDescrFolder[TrackItem.TrackType];
                }
                else
                {
                    return sTrackChangesTypeDescrFile[TrackItem.TrackType];
                }
            }
        }
        public string NotificationType
        {
            get
            {
                return TrackItem?.NotificationType.ToString();
            }
        }
        private TrackChangesItemInfo _TrackItem;
        public TrackChangesItemInfo TrackItem
        {
            get => _TrackItem;
            set => _TrackItem = value;
        }
        private StorageItem _StorageItem;
        public StorageItem StorageItem
        {
            get => _StorageItem;
            set => _StorageItem = value;
        }
        private IconInfo _Icon;
        public IconInfo Icon
        {
            get => _Icon;
            set => _Icon = value;
        }
        /// <summary>
        /// Passes through the stored item's own text and is null when there is no stored item.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string StringWatchAction => StorageItem?.StringWatchAction;

        private static Dictionary<object, string> LoadTrackChangesActionDescrFolder()
        {
            // The resource must be an array of TrackChangesActionDescription, because otherwise
            // the as cast gives null and ToList throws.
            TrackChangesActionDescription[] resTrackChangesActions = Application.Current.Resources["TrackChangesActions"] as TrackChangesActionDescription[];

            Dictionary<object, string> dd = new Dictionary<object, string>();
            resTrackChangesActions.ToList().ForEach(t =>
            {
                // Add throws on a duplicate key, so each Action may appear only once in the
                // resource. Keys are boxed enum values, and lookups with a boxed action match them
                // by value.
                dd.Add(t.Action, t.DescriptionFolder);
            });
            return dd;
        }

        private static Dictionary<object, string> LoadTrackChangesActionDescrFile()
        {
            TrackChangesActionDescription[] resTrackChangesActions = Application.Current.Resources["TrackChangesActions"] as TrackChangesActionDescription[];

            Dictionary<object, string> dd = new Dictionary<object, string>();
            resTrackChangesActions.ToList().ForEach(t =>
            {
                // Only entries flagged IsFile get a file description, so the file table can hold
                // fewer keys than the folder table, and looking up an action that has none throws.
                if (t.IsFile)
                    dd.Add(t.Action, t.DescriptionFile);
            });
            return dd;
        }

        private static Dictionary<object, string> LoadTrackChangesTypeDescrFolder()
        {
            TrackChangesTypeDescription[] resTrackChangesTypes = Application.Current.Resources["TrackChangesTypes"] as TrackChangesTypeDescription[];

            Dictionary<object, string> dd = new Dictionary<object, string>();
            // Every type entry is kept, unlike the file action table.
            resTrackChangesTypes.ToList().ForEach(t =>
            {
                dd.Add(t.Type, t.DescriptionFolder);
            });
            return dd;
        }
        private static Dictionary<object, string> LoadTrackChangesTypeDescrFile()
        {
            TrackChangesTypeDescription[] resTrackChangesTypes = Application.Current.Resources["TrackChangesTypes"] as TrackChangesTypeDescription[];

            Dictionary<object, string> dd = new Dictionary<object, string>();
            resTrackChangesTypes.ToList().ForEach(t =>
            {
                dd.Add(t.Type, t.DescriptionFile);
            });
            return dd;
        }

        /// <summary>
        /// Expression-bodied, so each read calls the loader and builds a new table from resources
        /// instead of caching one.
        /// </summary>
        public static Dictionary<object, string> sTrackChangesActionDescrFolder => LoadTrackChangesActionDescrFolder();

        public static Dictionary<object, string> sTrackChangesActionDescrFile => LoadTrackChangesActionDescrFile();

        public static Dictionary<object, string> sTrackChangesTypeDescrFolder => LoadTrackChangesTypeDescrFolder();

        public static Dictionary<object, string> sTrackChangesTypeDescrFile => LoadTrackChangesTypeDescrFile();

        /// <summary>
        /// Makes the same per-action choice that Changes makes inline.
        /// </summary>
        private string TrackChangesActionDescr(TrackChangesItemAction a)
        {
            return StorageItem.IsFolder ? sTrackChangesActionDescrFolder[a] : sTrackChangesActionDescrFile[a];
        }

        public WatchesItemEx(TrackChangesItemInfo item, StorageItem storageItem)
        {
            TrackItem = item;
            StorageItem = storageItem;
            // Links the stored item back to this watch through the track item's id. An updated
            // watch hands on no track item (FileWatchCommand), so the stored id stays as it is.
            if (item != null)
                StorageItem.TrackChangesReferenceId = item.TrackChangesItemId;
            // Not awaited. For a file, the constructor returns before the icon is loaded and Icon
            // is set once GetFileIcon completes, while a folder gets its icon at once.
            UpdateFileIcon();
        }

        protected virtual async Task UpdateFileIcon()
        {
            // Folders skip the file lookup and get a fixed glyph code.
            if (IsFolder)
            {
                Icon = new IconInfo() { Code = (char)0xF114 };
                return;
            }
            // The file icon is looked up by Title, which is the track item's file name.
            Icon = await FileItem.GetFileIcon(this.Title);
        }
    }
}
