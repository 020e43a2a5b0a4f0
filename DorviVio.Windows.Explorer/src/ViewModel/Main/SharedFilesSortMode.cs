/*
 * Sort settings for the shared-files list: which field to sort by and in which direction, starting
 * as by name, ascending.
 */
using System;
using System.ComponentModel;
using DorviVio.Windows.Explorer.Controls;
using DorviVio.Windows.Explorer.Extensions;
using DorviVio.Windows.Explorer.Properties;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.Main;

[NotifyPropertyChanged]
[AddINotifyPropertyChangedInterface]
public sealed class SharedFilesSortMode : SortModeBase
{
    public SharedFilesSortModeType Type { get; set; } = SharedFilesSortModeType.ByName;
    /// <summary>
    /// Overrides the base class's nullable direction; it starts as Ascending, though null can still
    /// be assigned.
    /// </summary>
    public override ListSortDirection? SortDirection { get; set; } = ListSortDirection.Ascending;
}
