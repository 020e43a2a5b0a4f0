using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DorviVio.Desktop.ApiClient;
using DorviVio.Desktop.ApiClient.Exceptions;
using DorviVio.Desktop.UI.Core;
using DorviVio.Desktop.UI.Core.Extensions;
using DorviVio.Windows.Common.Model;
using DorviVio.Windows.Explorer.Controls;
using DorviVio.Windows.Explorer.Controls.SettingsPages;
using DorviVio.Windows.Explorer.model;
using DorviVio.Windows.Explorer.Model;
using DorviVio.Windows.Explorer.Properties;
using DorviVio.Windows.Explorer.Settings.Model;
using DorviVio.Windows.Explorer.Support;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.Windows.Dialogs;
using DorviVio.Windows.LocalStore.Support;
using DorviVio.Windows.LocalStore.SyncLogic;
using DorviVio.Windows.Sync.Model;
using HttpClient = DorviVio.Desktop.ApiClient.HttpClient_Wrapper.HttpClient;
using PostSharp.Patterns.Common;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using GalsaRio.Common.Dialogs;
using GalsaRio.Common.Wpf.Dialogs;
using GalsaRio.Common.Wpf.Support;
using GalsaRio.Common.Wpf.Services;
using GalsaRio.Log;
using Telerik.Windows.Controls.TreeListView;
using DorviVio.Windows.Explorer.View.QuickAccess;
using DorviVio.Windows.Explorer.View;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
    /// <summary>
    /// A state for FilesFavouritesUC.
    /// </summary>
    [NotifyPropertyChanged]
    [Log(AttributeExclude = true)]
    public partial class FavouritesUCState
    {
        #region Properties
        [NotifyPropertyChanged]
        public ICommand ChangeFilesSortModeCommand { get; private set; }

        [NotifyPropertyChanged]
        public ICommand ChangeFilesViewModeCommand { get; private set; }

        [NotifyPropertyChanged]
        public ICommand UnloadedCommand { get; private set; }

        [NotifyPropertyChanged]
        public ICommand LoadedCommand { get; private set; }

        /// <summary>
        /// Each read returns a new RelayCommand instance, so bindings that compare command
        /// references see a different object every time.
        /// </summary>
        [NotifyPropertyChanged]
        public ICommand DeleteFavouriteItemsCommand => new RelayCommand(DeleteFavourites);

        [NotifyPropertyChanged]
        public object SelectedFile { get; set; }

        [NotifyPropertyChanged]
        public IList<object> SelectedFiles { get; set; }

        /// <summary>
        /// Returns the same collection instance as FavouritesTreeList, so items added or removed
        /// there appear here too.
        /// </summary>
        [NotifyPropertyChanged]
        public ObservableCollection<FavouriteItemEx> FavouritesFilesIV => FavouritesTreeList;

        [NotifyPropertyChanged]
        public ICommand SelectedFileChangedCommand { get; private set; }

        [NotifyPropertyChanged]
        public ICommand SelectedFilesChangedCommand { get; private set; }

        [NotifyPropertyChanged]
        public ICommand FileMouseLeftDoubleClickCommand { get; private set; }


        /// <summary>
        /// Reflects which type of view is selected - icons, list, or tree
        /// </summary>
        private FilesViewMode filesViewModeValue;


        /// <summary>
        /// The getter reads the user profile on each call, so a change to IsOriginalView alters the
        /// returned mode without any write to this property.
        /// </summary>
        [NotifyPropertyChanged]
        public FilesViewMode FilesViewMode
        {
            get
            {
                // Unknown passes through unchanged so an uninitialised mode is never reported as
                // IconsOrList.
                if (filesViewModeValue == FilesViewMode.Unknown)
                    return filesViewModeValue;

                // TreeView is returned only when the stored mode is TreeView and the profile's
                // IsOriginalView is true; every other stored value, or a false setting, yields
                // IconsOrList. The cast throws if IsOriginalView is a null nullable bool.
                return ((bool)AppSettings.Instance.UserProfile.IsOriginalView && filesViewModeValue == FilesViewMode.TreeView) ? FilesViewMode.TreeView : FilesViewMode.IconsOrList;
            }

            private set { filesViewModeValue = value; }
        }


        private FilesSortMode filesSortModeValue;

        /// <summary>
        /// Unlike the view mode, SortMode carries no change notification, so views bound to it are
        /// not told when it is set.
        /// </summary>
        public FilesSortMode SortMode
        {
            get { return filesSortModeValue; }
            set
            {
                filesSortModeValue = value;
            }
        }

        [NotifyPropertyChanged]
        public ObservableCollection<FavouriteItemEx> FavouritesTreeList { get; set; }

        [NotifyPropertyChanged]
        private System.Nullable<bool> isAllFilesAndFoldersSelected
        {
            get { return allFilesAndFoldersSelectedValue; }
            set { allFilesAndFoldersSelectedValue = value; }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Starts as false rather than null, so the all-selected state begins as "none selected"
        /// instead of indeterminate.
        /// </summary>
        private System.Nullable<bool> allFilesAndFoldersSelectedValue = false;

        private bool isSelectionPending;

        private ObservableCollection<FavouriteItemEx> favouriteFileItems;

        private IList<object> selectedFileList;

        private object selectedFileValue;

        private bool detailsVisibleValue;

        private bool isViewInitialized;

        private bool dragEnabledValue;

        #endregion
    }
}
