/*
 * Pairs a history entry with the search mode used and the storage items it found, so a search can
 * appear among history items.
 */
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System.Collections.Generic;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class HistorySearchResultItem : HistoryItem
    {
        public SearchModeItem SearchModeItem { get; set; }
        public IEnumerable<StorageItem> SearchResultItems { get; set; }
    }
}
