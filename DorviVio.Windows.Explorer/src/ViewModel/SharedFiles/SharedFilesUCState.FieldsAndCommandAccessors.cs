/*
 * Holds the per-view state of a shared-files list: mode, view and sort settings, selection, the
 * item collection, status flags, the current path, a loader task and a set of commands. The
 * numbered GetCommandN and SetCommandN methods are plain pass-throughs. Each reads or writes one
 * command field whose ordinal runs two ahead of its number, so SetCommand1 writes ThirdCommand and
 * GetCommand11 reads ThirteenthCommand. No method here validates input, raises notifications or
 * touches the other fields.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Input;
using DorviVio.Desktop.ApiClient;
using DorviVio.Windows.Explorer.Properties;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Log;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles
{
    public partial class SharedFilesUCState
    {
        SharedFilesMode CurrentMode;
       
        bool isActive;

        /// <summary>
        /// Nullable, so it can hold a third value besides true and false, and it starts as null
        /// until assigned.
        /// </summary>
        bool? isAllFilesAndFoldersSelected;

        FilesViewMode ViewMode;
        SharedFilesSortMode SortMode;

        IconInfo Icon;

        /// <summary>
        /// Created along with the object, so it is not null at construction and items can be added
        /// at once; SelectedItems and ExcludedItems start null.
        /// </summary>
        ObservableCollection<SharedFileItem> FileItems = new ObservableCollection<SharedFileItem>();
        IList<object> SelectedItems;
        IList<object> ExcludedItems;
        object Tag;
        bool IsLoading4;
        bool IsBusy;
        bool IsRefreshing;
        bool IsEmpty;
        bool IsSelectionEnabled;
        bool IsExpanded;
        bool IsLoaded;
        bool IsVisible;
        bool IsReadOnly;
        bool IsEnabled;

        /// <summary>
        /// Protected, unlike the other fields, so derived classes can read and replace the current
        /// path.
        /// </summary>
        protected SharedFilesPath path;
        SharedFilesLoaderTask Loader2;
        SharedFileItem CurrentItem;

        // commands
        ICommand RefreshCommand;
        ICommand BackCommand;
        ICommand ForwardCommand;
        ICommand UpCommand;
        ICommand DeleteCommand;
        ICommand RenameCommand;
        ICommand CopyCommand2;
        ICommand PasteCommand;

        /// <summary>
        /// Unlike the later numbers, this setter has no matching getter; it stores any value, null
        /// included, without checks.
        /// </summary>
        void SetCommand1(ICommand value)
        {
            ThirdCommand = value;
        }

        /// <summary>
        /// Returns the stored field as it is, which is null until SetCommand2 has assigned it.
        /// </summary>
        ICommand GetCommand2()
        {
            return FourthCommand;
        }

        void SetCommand2(ICommand value)
        {
            FourthCommand = value;
        }

        ICommand GetCommand3()
        {
            return FifthCommand;
        }

        void SetCommand3(ICommand value)
        {
            FifthCommand = value;
        }

        ICommand GetCommand4()
        {
            return SixthCommand;
        }

        void SetCommand4(ICommand value)
        {
            SixthCommand = value;
        }

        ICommand GetCommand5()
        {
            return SeventhCommand;
        }

        void SetCommand5(ICommand value)
        {
            SeventhCommand = value;
        }

        ICommand GetCommand6()
        {
            return EighthCommand;
        }

        void SetCommand6(ICommand value)
        {
            EighthCommand = value;
        }

        ICommand GetCommand7()
        {
            return NinthCommand;
        }

        void SetCommand7(ICommand value)
        {
            NinthCommand = value;
        }

        ICommand GetCommand8()
        {
            return TenthCommand;
        }

        void SetCommand8(ICommand value)
        {
            TenthCommand = value;
        }

        ICommand GetCommand9()
        {
            return EleventhCommand;
        }

        void SetCommand9(ICommand value)
        {
            EleventhCommand = value;
        }

        ICommand GetCommand10()
        {
            return TwelfthCommand;
        }

        void SetCommand10(ICommand value)
        {
            TwelfthCommand = value;
        }

        ICommand GetCommand11()
        {
            return ThirteenthCommand;
        }

        /// <summary>
        /// Last pair in the series; like the other setters, it overwrites any earlier command.
        /// </summary>
        void SetCommand11(ICommand value)
        {
            ThirteenthCommand = value;
        }
    }
}
