/*
 * Holds the bindable state of a favourites view: its sort and view modes, its favourites
 * collections, its selection and the commands the view invokes. PostSharp's NotifyPropertyChanged
 * aspect raises change notifications when these properties are assigned.
 */
namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess {
    using DorviVio.Windows.Explorer.ViewModel.Main;
    using PostSharp.Patterns.Model;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    [NotifyPropertyChanged]
    public partial class FavouritesUCState
    {
        /// <summary>
        /// Starts sorted by name ascending in large icon view; the private setters mean only this
        /// class can change either mode.
        /// </summary>
        public FilesSortMode FilesSortMode { get; private set; } = FilesSortMode.SortByNameAsce;
        public FilesViewMode FilesViewMode { get; private set; } = FilesViewMode.LargeIconView;
        public ObservableCollection<FavouriteItemEx> FavouritesFiles { get; set; }
        /// <summary>
        /// Get-only, so these collections can be assigned only during construction, though their
        /// contents can still change.
        /// </summary>
        public ObservableCollection<FavouriteItemEx> FavouritesFilesLV { get; }
        public ObservableCollection<FavouriteItemEx> FavouritesFilesIV { get; }
        public IList<object> SelectedFiles { get; set; }
        public object SelectedFile { get; set; }

        public ICommand FileMouseLeftDoubleClickCommand { get; private set; }

        public ICommand SelectedFilesChangedCommand { get; private set; }
        public ICommand SelectedFileChangedCommand { get; private set; }

        public ICommand ChangeFilesViewModeCommand { get; private set; }
        public ICommand ChangeFilesSortModeCommand { get; private set; }

        /// <summary>
        /// These commands can be assigned only during construction, unlike the commands above with
        /// private setters.
        /// </summary>
        public ICommand OpenFileLocationCommand { get; }
        public ICommand DeleteFavouriteItemsCommand { get; }

        public ICommand LoadedCommand { get; private set; }
        public ICommand UnloadedCommand { get; private set; }
    }
}
