/*
 * Code-behind for a window listing file versions. It binds the versions grid to the data context's
 * Versions, and once the grid loads it sorts the versions descending by version. The constructor
 * passes null, so the existing DataContext is kept.
 */
using System.Windows;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Windows;

/// <summary>
/// Interaction logic for FileVersionsWindow.xaml
/// </summary>
public partial class FileVersionsWindow : DorviVioWindow
{
    public FileVersionsWindow()
    {
        InitializeComponent();
        Initialize(null);
    }



    private void Initialize(FileVersionsWindowState state)
    {
        if (state != null)
        {
            DataContext = state;
        }

        dgVersions.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("Versions"));
        // Loaded can fire again if the grid re-enters the visual tree, and the sort is then
        // reapplied.
        dgVersions.Loaded += DgVersions_Loaded;
    }

    private async void DgVersions_Loaded(object sender, RoutedEventArgs e)
    {
        // DataContext must be a FileVersionsWindowState when this delay ends.
        await Task.Delay(500);
        (DataContext as FileVersionsWindowState).VersionsSortMode = new FileVersionsSortMode()
        {
            Type = FileVersionsSortModeType.ByVersion,
            SortDirection = ListSortDirection.Descending
        };
    }
}
