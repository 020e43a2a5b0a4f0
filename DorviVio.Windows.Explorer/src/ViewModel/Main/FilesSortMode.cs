/*
 * Holds a file list's sort setting, a mode type plus a direction, with change notification added
 * by attributes; new instances start ascending by name.
 */
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.ComponentModel;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public sealed class FilesSortMode : SortModeBase
    {
        public FilesSortModeType Type { get; set; }
        /// <summary>
        /// Nullable, so a direction can be left unset.
        /// </summary>
        public override ListSortDirection? SortDirection { get; set; }


        public FilesSortMode()
        {
            Type = FilesSortModeType.ByName;
            SortDirection = ListSortDirection.Ascending;
        }
    }
}
