/*
 * Holds the view state of a favourites list: a loading flag, the view and sort modes, one
 * collection of favourite items shown under two aliases, selection flags and command properties. A
 * tri-state "all selected" property turns a null into true unless a selection change is being
 * processed. On load, the instance subscribes to favourites update messages.
 */
using DorviVio.Desktop.ApiClient;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class FavouritesUCState
    {
        private static Logger Logger;
        private readonly IMessenger _messenger;
        /// <summary>
        /// While true, a null written to IsAllFilesAndFoldersSelected is kept as null instead of
        /// being turned into true.
        /// </summary>
        protected bool isSelectedFilesChangedProcessing;
        protected IMainWindowState ParentViewModel;

        public bool IsLoading { get; set; }
        public bool IsNotLoading => !IsLoading;

        public FilesViewMode FilesViewMode { get; private set; }
        public FilesSortMode FilesSortMode { get; private set; }

        public ObservableCollection<FavouriteItemEx> FavouritesFiles { get; set; }
        /// <summary>
        /// Both aliases return the same collection instance, so any change to FavouritesFiles shows
        /// in the list and icon views alike.
        /// </summary>
        public ObservableCollection<FavouriteItemEx> FavouritesFilesLV => FavouritesFiles;
        public ObservableCollection<FavouriteItemEx> FavouritesFilesIV => FavouritesFiles;

        public IList<object> SelectedFiles { get; set; }
        public object SelectedFile { get; set; }

        /// <summary>
        /// Both mode flags read FilesViewMode.Type, so each is false for any type other than its
        /// own.
        /// </summary>
        public bool IsListMode => FilesViewMode.Type == FilesViewModeType.List;
        public bool IsIconsMode => FilesViewMode.Type == FilesViewModeType.Icons;

        public bool IsOnline { get; set; }

        public bool IsAnyFileSelected { get; set; }
        public bool IsSingleFileSelected { get; set; }
        public bool? IsAllFilesAndFoldersSelected
        {
            get => isAllFilesAndFoldersSelected;
            set
            {
                // Logs the value held before this write, together with the processing flag.
                Logger.Info("isAllFilesAndFoldersSelected: {0}, isSelectedFilesChangedProcessing: {1}", isAllFilesAndFoldersSelected, isSelectedFilesChangedProcessing);
                // Example: a null written outside selection processing is stored as true, while a
                // null written during processing stays null.
                if (value == null && !isSelectedFilesChangedProcessing)
                {
                    isAllFilesAndFoldersSelected = true;
                }
                else
                {
                    isAllFilesAndFoldersSelected = value;
                }
            }
        }

        public ICommand FileMouseLeftDoubleClickCommand { get; private set; }

        public ICommand SelectedFilesChangedCommand { get; protected set; }
        public ICommand SelectedFileChangedCommand { get; protected set; }

        public ICommand ChangeFilesViewModeCommand { get; private set; }
        public ICommand ChangeFilesSortModeCommand { get; private set; }
        public ICommand OpenFileLocationCommand { get; }
        public ICommand DeleteFavouriteItemsCommand { get; }
        public ICommand LoadedCommand { get; private set; }
        public ICommand UnloadedCommand { get; private set; }

        private void Loaded(object parameter)
        {
            // Registers this instance as a recipient, so each UpdateFavouritesItemMessage sent
            // afterwards reaches UpdateFavouritesItemMessageHandler.
            this._messenger.Register<UpdateFavouritesItemMessage>(this, UpdateFavouritesItemMessageHandler);
        }
    }
}
