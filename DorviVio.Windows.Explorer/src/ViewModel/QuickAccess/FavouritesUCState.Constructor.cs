/*
 * Builds a favourites view state. It stores the messenger and parent state, starts with an empty
 * selection, list view mode, a default sort mode and an empty favourites collection, then binds
 * each UI command to its handler method. Opening a file's location and deleting favourites reuse
 * the parent's commands instead of creating new ones.
 */
using CommunityToolkit.Mvvm.Input;
using DorviVio.Desktop.Core;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using DorviVio.Windows.Common;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
    public partial class FavouritesUCState
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentViewModel">关联的父类（因为两个Bar复用，父类成员不能直引用）</param>
        public FavouritesUCState(IMainWindowState parentViewModel,IMessenger messenger)
        {
            _messenger = messenger;
            
            // The parent may be null; the null-conditional reads below then leave the two borrowed
            // commands null.
            ParentViewModel = parentViewModel;

            // Starts as an empty, non-null list, so handlers can read the selection before any
            // selection event.
            SelectedFiles = new List<object>();
            FilesViewMode = FilesViewMode.ListMode;
            FilesSortMode = new FilesSortMode();


            //初始化集合
            FavouritesFiles = new ObservableCollection<FavouriteItemEx>();


            //文件相关
            FileMouseLeftDoubleClickCommand = new RelayCommand<FavouriteItemEx>(FileDoubleClickExecute);
            // Separate commands handle multi-item and single-item selection changes.
            SelectedFilesChangedCommand = new DelegateCommand(SelectedFilesChangedExecute);
            SelectedFileChangedCommand = new DelegateCommand(SelectedFileChanged);
            ChangeFilesViewModeCommand = new RelayCommand<FilesViewMode>(ChangeFilesViewMode);
            ChangeFilesSortModeCommand = new DelegateCommand(ChangeFilesSortMode);
            LoadedCommand = new DelegateCommand(Loaded);
            UnloadedCommand = new DelegateCommand(Unloaded);
            // The same command instance is shared with the parent, so whatever it does on execute
            // is the parent's behaviour.
            OpenFileLocationCommand = parentViewModel?.OpenFileLocationCommand;
            DeleteFavouriteItemsCommand = parentViewModel?.DeleteFavouriteItemsCommand;
        }
    }
}
