/*
 * Holds the bindable state for a shared-files view: two observable item collections, selection
 * lists, the current path, a loader task, a parent item and a set of commands. The PostSharp
 * NotifyPropertyChanged aspect raises change notifications for these properties, and the Log
 * aspect adds logging.
 */
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles
{
    [NotifyPropertyChanged]
    [Log]
    public partial class SharedFilesUCState
    {
        /// <summary>
        /// Get-only and created once, so a bound control keeps this same instance and only its
        /// contents change.
        /// </summary>
        public ObservableCollection<SharedFileItem> SharedFilesLV { get; } = new ObservableCollection<SharedFileItem>();

        public ObservableCollection<SharedFileItem> SharedFilesIV { get; } = new ObservableCollection<SharedFileItem>();

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public IList<object> SelectedFiles { get; set; } = new List<object>();

        public IList<object> ItemsToSelect { get; set; } = new List<object>();

        public object SelectedFile { get; set; }

        public SharedFilesPath Path { get; set; } = new SharedFilesPath();

        public SharedFilesLoaderTask Loader { get; private set; }

        public SharedFileItem ParentItem { get; set; }

        /// <summary>
        /// The private setter means only this class can assign the command.
        /// </summary>
        public ICommand FileMouseLeftDoubleClickCommand { get; private set; }

        public ICommand SelectedFilesChangedCommand { get; private set; }

        public ICommand SelectedFileChangedCommand { get; private set; }

        public ICommand GotoFolderCommand { get; private set; }

        public ICommand ChangeFilesViewModeCommand { get; private set; }

        public ICommand ChangeFilesSortModeCommand { get; private set; }

        public ICommand EditFileRequestCommand { get; private set; }
    }
}
