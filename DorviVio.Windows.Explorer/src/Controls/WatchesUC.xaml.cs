/*
 * Code-behind for a user control that binds the dgWatches grid to WatchesItems and keeps that
 * grid's column layout and sorting in the Watches section of MainUiSettings. It restores them
 * after the grid loads and saves them when it unloads.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Wpf.Utils;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Controls
{
    public partial class WatchesUC : UserControl
    {
        public WatchesUC()
        {
            InitializeComponent();

            dgWatches.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("WatchesItems"));

            dgWatches.Loaded += DataGrid_Loaded;
            dgWatches.Unloaded += DataGrid_Unloaded;
        }

        private async void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // The delay is awaited in an async void handler, so the UI thread stays free, and the
            // restore happens after it even if the grid unloads first.
            await System.Threading.Tasks.Task.Delay(500);

            DataGridColumnsUtil.LoadDataGridColumnsSettings(this.dgWatches, GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Watches.Columns);
            ViewModelColumnsUtils.LoadDataContextColumnsSorting(this.DataContext, GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Watches.Sorting);
        }

        private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            // Each unload overwrites the stored Watches columns and sorting with the grid's
            // current state, and then one Save call persists both.
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Watches.Columns = DataGridColumnsUtil.SaveDataGridColumnsSettings(dgWatches);
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Watches.Sorting = ViewModelColumnsUtils.SaveDataContextColumnsSorting(this.DataContext as ISortableViewModel);
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Save();
        }
    }
}
