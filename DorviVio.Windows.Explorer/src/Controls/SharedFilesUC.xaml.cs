/*
 * Code-behind for a user control that shows shared files in two data grids and a list, all fed
 * from DataContext properties. It exposes mode, path, items and selection as dependency properties
 * bound to the DataContext. Mode and path are bound two-way, so changes made on the control reach
 * the view model, while the other bindings only flow inward. Only dgSharedFiles has its column
 * layout and sorting restored from the Shared section of MainUiSettings, 500 ms after it loads,
 * and written back and saved on each unload.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Wpf.Utils;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Controls
{
    public partial class SharedFilesUC : UserControl
    {
        /// <summary>
        /// Defaults to SharedFilesMode.Unknown until the two-way binding to Mode supplies a value.
        /// </summary>
        public static readonly DependencyProperty SharedFilesModeProperty =
            DependencyProperty.Register(nameof(SharedFilesMode), typeof(SharedFilesMode), typeof(SharedFilesUC), new PropertyMetadata(SharedFilesMode.Unknown));

        public SharedFilesMode SharedFilesMode
        {
            get => (SharedFilesMode)GetValue(SharedFilesModeProperty);
            set => SetValue(SharedFilesModeProperty, value);
        }

        public static readonly DependencyProperty SharedFilesPathProperty =
            DependencyProperty.Register(nameof(SharedFilesPath), typeof(SharedFilesPath), typeof(SharedFilesUC), new PropertyMetadata());

        public SharedFilesPath SharedFilesPath
        {
            get => (SharedFilesPath)GetValue(SharedFilesPathProperty);
            set => SetValue(SharedFilesPathProperty, value);
        }

        /// <summary>
        /// Defaults to false; the constructor sets up no binding for it.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(SharedFilesUC), new PropertyMetadata(false));

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }


        public static readonly DependencyProperty SharedItemsProperty =
            DependencyProperty.Register(nameof(SharedItems), typeof(IList), typeof(SharedFilesUC), new PropertyMetadata());

        public IList SharedItems
        {
            get => (IList)GetValue(SharedItemsProperty);
            set => SetValue(SharedItemsProperty, value);
        }

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(SharedFilesUC), new PropertyMetadata());

        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(SharedFilesUC), new PropertyMetadata());

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public SharedFilesUC()
        {
            InitializeComponent();

            // The current value is read before the binding exists and written back after it.
            // Because the binding is two-way, the write goes through the binding toward Mode
            // instead of replacing it, so the value the control held at this point stays in
            // effect.
            var tmpMode = SharedFilesMode;
            this.SetBinding(SharedFilesModeProperty, new Binding("Mode") { Mode = BindingMode.TwoWay });
            SharedFilesMode = tmpMode;

            // Same capture, bind and write-back order as for the mode, here for Path.
            var tmpPath = SharedFilesPath;
            this.SetBinding(SharedFilesPathProperty, new Binding("Path") { Mode = BindingMode.TwoWay });
            SharedFilesPath = tmpPath;

            this.SetBinding(SharedItemsProperty, new Binding("SharedFiles"));
            this.SetBinding(SelectedItemProperty, new Binding("SelectedFile"));
            this.SetBinding(SelectedItemsProperty, new Binding("SelectedFiles"));

            dgSharedFiles.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("SharedFilesLV"));

            // Both grids take the same SharedFilesLV collection, but only dgSharedFiles has its
            // columns and sorting persisted below.
            dgSharedOutFiles.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("SharedFilesLV"));

            lvSharedFiles.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("SharedFilesIV"));

            this.dgSharedFiles.Loaded += DgSharedFiles_Loaded;
            this.dgSharedFiles.Unloaded += DgSharedFiles_Unloaded;
        }

        /// <summary>
        /// Async void, so the 500 ms wait leaves the UI thread free; the restore runs after the
        /// wait even if the grid has unloaded by then.
        /// </summary>
        private async void DgSharedFiles_Loaded(object sender, RoutedEventArgs e)
        {
            await System.Threading.Tasks.Task.Delay(500);

            DataGridColumnsUtil.LoadDataGridColumnsSettings(this.dgSharedFiles, GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Shared.Columns);
            ViewModelColumnsUtils.LoadDataContextColumnsSorting(this.DataContext, GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Shared.Sorting);
        }

        private void DgSharedFiles_Unloaded(object sender, RoutedEventArgs e)
        {
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Shared.Columns = DataGridColumnsUtil.SaveDataGridColumnsSettings(dgSharedFiles);
            // When the DataContext is not an ISortableViewModel, the as cast yields null, and that
            // null is what gets passed to the helper.
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Instance.MainUiSettings.Shared.Sorting = ViewModelColumnsUtils.SaveDataContextColumnsSorting(this.DataContext as ISortableViewModel);
            GalsaRio.Common.Config.SettingsBase<Common.Config.UiSettings>.Save();
        }
    }
}
