/*
 * Holds the favourites view's state as private fields plus one public collection property, which
 * other parts of the partial class read and assign. The class-level NotifyPropertyChanged aspect
 * raises change notifications when its properties are set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DorviVio.Desktop.ApiClient;
using DorviVio.Desktop.UI.Core;
using DorviVio.Windows.Common.Model;
using DorviVio.Windows.Explorer.Controls;
using DorviVio.Windows.Explorer.Properties;
using DorviVio.Windows.Explorer.ViewModel.Main;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using GalsaRio.Log;
using Telerik.Windows.Controls.TreeListView;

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












        /// <summary>
        /// Reflects which type of view is selected - icons, list, or tree
        /// </summary>
        private FilesViewMode filesViewModeValue;




        private FilesSortMode filesSortModeValue;


        /// <summary>
        /// The setter is public, so a caller can replace the whole collection; bindings learn of
        /// that through the aspect's change notification, while edits inside the collection reach
        /// them through ObservableCollection's own events.
        /// </summary>
        public ObservableCollection<FavouriteItemEx> FavouritesTreeList { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// As a nullable bool this can hold true, false or null, and it starts as false.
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
