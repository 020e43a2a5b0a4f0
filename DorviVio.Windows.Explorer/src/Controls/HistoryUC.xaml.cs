/*
 * Code-behind for a user control that binds the dgHistory grid to HistoryFiles and keeps that
 * grid's column layout and sorting in the History section of MainUiSettings. The layout is
 * restored 500 ms after the grid loads, and it is written back and saved each time the grid
 * unloads.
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
    public partial class HistoryUC : UserControl
    {
        public HistoryUC()
        {
            InitializeComponent();

            dgHistory.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("HistoryFiles"));

            this.dgHistory.Loaded += DgHistory_Loaded;
            this.dgHistory.Unloaded += DgHistory_Unloaded;
        }

        private async void DgHistory_Loaded(object sender, RoutedEventArgs e)
        {
            await System.Threading.Tasks.Task.Delay(500);

            DataGridColumnsUtil.LoadDataGridColumnsSettings(this.dgHistory, GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.History.Columns);
            ViewModelColumnsUtils.LoadDataContextColumnsSorting(this.DataContext, GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.History.Sorting);
        }

        private void DgHistory_Unloaded(object sender, RoutedEventArgs e)
        {
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.History.Columns = DataGridColumnsUtil.SaveDataGridColumnsSettings(dgHistory);
            // The as cast gives null when the DataContext is not an ISortableViewModel, and that
            // null is what the helper receives.
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.History.Sorting = ViewModelColumnsUtils.SaveDataContextColumnsSorting(this.DataContext as ISortableViewModel);
            // Save runs only after both Columns and Sorting are assigned, so one save covers both.
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Save();
        }
    }
}
