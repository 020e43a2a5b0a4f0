/*
 * Holds the state of a recycle-bin restore activity: the items to restore, a storage name, and a
 * list of succeeded entries that starts empty.
 */
using DorviVio.Windows.FileActivity.Attributes;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Tasks;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System.Collections.Generic;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity
{
    /// <summary>
    /// The first attribute ties this item to RestoreRecycleBinItemsTask.
    /// </summary>
    [FileActivityTaskType(typeof(RestoreRecycleBinItemsTask))]
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class RestoreRecycleBinItemsFileActivityItem : FileActivityItem
    {
        public IEnumerable<RecycleBinItem> RecycleBinItems { get; set; }
        public string StorageName { get; set; }
        /// <summary>
        /// Getter-only and created once, so callers add to this list rather than replace it.
        /// </summary>
        public IList<string> SuccessItems { get; } = new List<string>();
    }
}
