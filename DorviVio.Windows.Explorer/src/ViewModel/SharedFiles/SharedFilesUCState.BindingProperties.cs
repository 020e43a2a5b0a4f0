using System.Collections.ObjectModel;
using System.Windows.Input;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.ViewModel.Main;
using PostSharp.Patterns.Model;
using GalsaRio.PostSharp.Aspects;

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles
{
    /// <summary>
    /// Defined the UC that show shared files state.
    /// The state is set inside the SharedFilesUCViewModel but is binded to the UC.
    /// </summary>
    [NotifyPropertyChanged]
    [LogAsync(AttributeExclude = true)]
    public partial class SharedFilesUCState
    {
        #region Properties

        /// <summary>
        /// The NotifyPropertyChanged aspect announces a change when a property here is assigned.
        /// Replacing a value refreshes the view. Changing an object's contents in place may not, so
        /// assign a new value when the view must update.
        /// </summary>
        [PBinding()]
        SharedFilesLoaderTask currentLoaderTask { get; set; }

        [PBinding()]
        SharedFilesMode mode { get; set; }


        [PBinding()]
        bool showNoResultsFound { get; set; }


        [PBinding()]
        public SharedFileItem focusedItem { get; set; }

        [PBinding()]
        public bool showCommunityBanner { get; set; }

        [PBinding()]
        public bool showTurboBanner { get; set; }

        [PBinding()]
        public bool showParticipantsBanner { get; set; }

        [PBinding()]
        public bool showSyncBanner { get; set; }

        [PBinding()]
        public bool showQuickStartBanner { get; set; }





        /// <summary>
        /// The files and folders SharedFilesGridViewItems items. This can be either SharedFileItem or SharedFolderItem
        /// </summary>
        [PBinding()]
        ObservableCollection<SharedFileItem> sharedFileItems { get; set; }

        /// <summary>
        /// The selected files and folders (both are SharedFilesGridViewItems).
        /// </summary>
        [PBinding()]
        System.Collections.Generic.IList<object> selectedFilesAndFolders { get; set; }

        /// <summary>
        /// All the items (folders and files) that the user selected and that are iterable (it contains only folders and files, not video sessions or presentation sessions).
        /// Every action that the user applies, is applies only on the iterable items
        /// </summary>
        [PBinding()]
        System.Collections.Generic.IList<object> selectedIterableItems { get; set; }

        /// <summary>
        /// The file or the folder that has the focus(and represents the current path).
        /// </summary>
        [PBinding()]
        object focusedObject { get; set; }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        [PBinding()]
        public DorviVio.Windows.FileActivity.ViewModel.IconInfo icon { get; set; }



        [PBinding()]
        FilesViewMode filesViewMode { get; set; }



        /// <summary>
        /// Unlike the other properties, this value is not kept in an auto-property of this class.
        /// Reads and writes go through GetCommand11 and SetCommand11.
        /// </summary>
        ICommand command
        {
            get { return GetCommand11(); }
            set { SetCommand11(value); }
        }

        #endregion
    }
}
