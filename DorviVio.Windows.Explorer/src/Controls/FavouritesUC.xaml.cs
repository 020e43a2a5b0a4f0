/*
 * Code-behind for a user control that shows favourites in a data grid and in a list, each bound to
 * its own DataContext property. When the grid loads, its saved column layout and sorting are
 * restored from the Favourites section of MainUiSettings after a short wait. When it unloads, the
 * current layout and sorting are written back and saved. Nothing here sets the DataContext, so the
 * bindings resolve once one is inherited or assigned.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Wpf.Utils;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Controls
{
    /// <summary>
    /// Interaction logic for FavouritesUC.xaml
    /// </summary>
    public partial class FavouritesUC : UserControl
    {
        public FavouritesUC()
        {
            InitializeComponent();

            dgFavourites.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FavouritesFilesLV"));

            lvFavourites.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FavouritesFilesIV"));

            this.dgFavourites.Loaded += DgFavourites_Loaded;
            this.dgFavourites.Unloaded += DgRecycleBin_Unloaded;
        }

        private async void DgFavourites_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded is async void, so this wait does not block the UI thread; the restore still
            // runs after it even if the grid has been unloaded in the meantime.
            await System.Threading.Tasks.Task.Delay(500);

            DataGridColumnsUtil.LoadDataGridColumnsSettings(this.dgFavourites, GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Favourites.Columns);
            ViewModelColumnsUtils.LoadDataContextColumnsSorting(this.DataContext, GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Favourites.Sorting);
        }

        private void DgRecycleBin_Unloaded(object sender, RoutedEventArgs e)
        {
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Favourites.Columns = DataGridColumnsUtil.SaveDataGridColumnsSettings(dgFavourites);
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Favourites.Sorting = ViewModelColumnsUtils.SaveDataContextColumnsSorting(this.DataContext as ISortableViewModel);
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Save();
        }
    }
}
