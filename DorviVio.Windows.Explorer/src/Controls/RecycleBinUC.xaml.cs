/*
 * Code-behind for a recycle-bin user control with a data grid and a list, each bound to its own
 * DataContext property. It also has two dependency properties that mirror the DataContext's
 * selected file and selected files. The grid's column layout and sorting are restored from the
 * RecycleBin section of MainUiSettings 500 ms after it loads, and they are written back and saved
 * on each unload.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Wpf.Utils;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Controls
{
    public partial class RecycleBinUC : UserControl
    {
        /// <summary>
        /// Registered with plain PropertyMetadata, so the default value is null and bindings to it
        /// are one-way unless the binding asks otherwise; the constructor binds it to
        /// SelectedFiles.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(RecycleBinUC), new PropertyMetadata());

        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(RecycleBinUC), new PropertyMetadata());

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public RecycleBinUC()
        {
            InitializeComponent();

            // Both bindings use the default one-way mode, so values flow from SelectedFile and
            // SelectedFiles into this control and not back.
            this.SetBinding(SelectedItemProperty, new Binding("SelectedFile"));
            this.SetBinding(SelectedItemsProperty, new Binding("SelectedFiles"));

            dgRecycleBin.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("RbFilesLV"));

            lvRecycleBin.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("RbFilesIV"));

            this.dgRecycleBin.Loaded += DgRecycleBin_Loaded;
            this.dgRecycleBin.Unloaded += DgRecycleBin_Unloaded;
        }

        private async void DgRecycleBin_Loaded(object sender, RoutedEventArgs e)
        {
            // The wait is awaited rather than blocked on, so the UI thread stays free; the restore
            // still runs afterward even if the grid unloads within the 500 ms.
            await System.Threading.Tasks.Task.Delay(500);

            DataGridColumnsUtil.LoadDataGridColumnsSettings(this.dgRecycleBin, GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.RecycleBin.Columns);
            ViewModelColumnsUtils.LoadDataContextColumnsSorting(this.DataContext, GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.RecycleBin.Sorting);
        }

        private void DgRecycleBin_Unloaded(object sender, RoutedEventArgs e)
        {
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.RecycleBin.Columns = DataGridColumnsUtil.SaveDataGridColumnsSettings(dgRecycleBin);
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.RecycleBin.Sorting = ViewModelColumnsUtils.SaveDataContextColumnsSorting(this.DataContext as ISortableViewModel);
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Save();
        }
    }
}
