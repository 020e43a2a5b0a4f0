/*
 * Gathers several independent WPF helpers for grids, lists and windows: an attached string that
 * sets a WebBrowser's Source, an Escape handler that asks the window's view model to cancel
 * editing, a grid behavior that swallows bring-into-view requests from cells, attached grouping by
 * property names, one-click checkbox toggling in grids, DPI scaling of fixed column widths, and
 * forwarding of a routed event to a command. The pieces do not call one another. Most of them hook
 * control events when attached or when their attached property is set, and unhook them on detach,
 * unload or reset.
 */
using GalsaRio.Common.Wpf.Utils;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Behaviors
{
    /// <summary>
    /// Attached string that is turned into a Uri and assigned to WebBrowser.Source whenever it
    /// changes; on other element types it is stored but has no effect.
    /// </summary>
    public static class WebBrowserBindableSourceBehavior
    {
        public static string GetBindableSource(DependencyObject obj)
        {
            return (string)obj.GetValue(BindableSourceProperty);
        }

        public static void SetBindableSource(DependencyObject obj, string value)
        {
            obj.SetValue(BindableSourceProperty, value);
        }

        public static readonly DependencyProperty BindableSourceProperty = DependencyProperty.RegisterAttached(
            "BindableSource",
            typeof(string),
            typeof(WebBrowserBindableSourceBehavior),
            new UIPropertyMetadata(null, BindableSourcePropertyChanged));

        public static void BindableSourcePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is WebBrowser webBrowser)
            {
                string uri = e.NewValue as string;
                // Null or empty clears the Source. A non-empty string goes through new
                // Uri(string), which throws UriFormatException for a relative or malformed
                // address.
                webBrowser.Source = !string.IsNullOrEmpty(uri) ? new Uri(uri) : null;
            }
        }
    }

    /// <summary>
    /// Cancels editing when Escape is pressed anywhere in the window. This happens only when the
    /// window's DataContext implements ICancelableEditViewModel and IsCanEditCancel returns true.
    /// </summary>
    public class WindowEditingCancelBehavior : Behavior<Windows.DorviVioWindow>
    {

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewKeyDown += Window_PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= Window_PreviewKeyDown;
        }

        /// <summary>
        /// PreviewKeyDown tunnels from the window downward, so this sees Escape before the focused
        /// control does. The event is not marked handled, so the control still receives the key,
        /// and e.Source is passed to the cancel command.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (AssociatedObject.DataContext is Interfaces.ICancelableEditViewModel vm)
                {
                    if (vm.IsCanEditCancel())
                    {
                        vm.EditCancelCommand(e.Source);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Stops a DataGrid from scrolling when a cell asks to be brought into view, such as when a
    /// cell is clicked. It does this by marking those requests handled at the grid's
    /// ScrollContentPresenter.
    /// </summary>
    public class DataGridDIsableAutoScrollWhenRowSelected : Behavior<DataGrid>
    {

        /// <summary>
        /// Held so the same presenter can be unhooked on detach; null when the template has none.
        /// </summary>
        private ScrollContentPresenter scrollContentPresenter;

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;            
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Looked up on Loaded because the presenter comes from the applied template.
            this.scrollContentPresenter = VisualTreeUtil.FindChild<ScrollContentPresenter>(this.AssociatedObject);
            if(this.scrollContentPresenter is not null) this.scrollContentPresenter.RequestBringIntoView += ScrollContentPresenter_RequestBringIntoView;            
        }

        private void ScrollContentPresenter_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Only requests raised by a DataGridCell are swallowed; rows, headers and other
            // elements still scroll into view.
            e.Handled = e.OriginalSource is DataGridCell;                                          
        }

        protected override void OnDetaching()
        {
            if (this.scrollContentPresenter is not null) this.scrollContentPresenter.RequestBringIntoView -= ScrollContentPresenter_RequestBringIntoView;
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
            base.OnDetaching();
        }
    }
    /// <summary>
    /// Groups a DataGrid's default collection view by property paths given as an attached string
    /// array, with one PropertyGroupDescription per entry in array order. The grouping lives on the
    /// view of the current ItemsSource, so it is reapplied whenever ItemsSource changes and
    /// whenever the grid is loaded.
    /// </summary>
    public class DataGridGroupingBehavior
    {
        public static readonly DependencyProperty GroupingFieldsProperty =
            DependencyProperty.RegisterAttached("GroupingFields", typeof(string[]), typeof(DataGridGroupingBehavior), new PropertyMetadata(null, OnGroupingFieldsChanged));

        public static string[] GetGroupingFields(DependencyObject dataGrid)
        {
            return (string[])dataGrid.GetValue(GroupingFieldsProperty);
        }
        public static void SetGroupingFields(DependencyObject dataGrid, string[] value)
        {
            dataGrid.SetValue(GroupingFieldsProperty, value);
        }
        private static void OnGroupingFieldsChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws for any element that is not a DataGrid.
            DataGrid dataGrid = (DataGrid)dep;
            string[] groupFields = (string[])e.NewValue;
            // A null array changes nothing: hooks and any existing group descriptions stay as they
            // are.
            if (dataGrid != null && groupFields != null)
            {
                // ItemsSource changes arrive through the descriptor's AddValueChanged, which keeps
                // the grid referenced from a static table until RemoveValueChanged is called.
                var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
                if (dpd != null)
                {
                    // The hook is removed before it is added, so setting the fields several
                    // times keeps a single handler.
                    dpd.RemoveValueChanged(dataGrid, DataGrid_ItemsSourceChanged);
                    dpd.AddValueChanged(dataGrid, DataGrid_ItemsSourceChanged);
                }
                // Removing before adding keeps exactly one Loaded and one Unloaded handler,
                // however often the fields are set.
                dataGrid.Loaded -= DataGrid_Loaded;
                dataGrid.Loaded += DataGrid_Loaded;
                dataGrid.Unloaded -= DataGrid_Unloaded;
                dataGrid.Unloaded += DataGrid_Unloaded;
                SetGroupingFields(dataGrid, groupFields);
            }
        }

        private static void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the ItemsSource hook dropped on Unloaded and reapplies the grouping, in
            // case ItemsSource changed while the grid was unhooked.
            if (sender is DataGrid grid && GetGroupingFields(grid) is string[] fields)
            {
                var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
                dpd?.RemoveValueChanged(grid, DataGrid_ItemsSourceChanged);
                dpd?.AddValueChanged(grid, DataGrid_ItemsSourceChanged);
                SetGroupingFields(grid, fields);
            }
        }

        private static void DataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            // Releases the descriptor's reference, so the static table no longer holds an unloaded
            // grid.
            var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
            dpd?.RemoveValueChanged(sender, DataGrid_ItemsSourceChanged);
        }

        private static void SetGroupingFields(DataGrid dataGrid, string[] groupFields)
        {
            // Only a ListCollectionView is grouped; with no ItemsSource or another view type
            // nothing happens. Existing group descriptions are cleared first, so a new set of
            // fields replaces the old one rather than adding to it.
            if (CollectionViewSource.GetDefaultView(dataGrid.ItemsSource) is ListCollectionView view)
            {
                view.GroupDescriptions.Clear();

                // An empty array leaves the view ungrouped. Fields {"FileType", "Size"} group
                // first by FileType and then, inside each group, by Size.
                if (groupFields != null && groupFields.Length > 0)
                    foreach (string groupField in groupFields)
                        view.GroupDescriptions.Add(new PropertyGroupDescription(groupField));
            }
        }

        private static void DataGrid_ItemsSourceChanged(object sender, EventArgs e)
        {
            // The descriptor raises this with the grid whose ItemsSource changed as sender.
            DataGrid data = sender as DataGrid;
            if (data == null)
            {
                return;
            }
            string[] groupFields = GetGroupingFields(data);
            if (groupFields != null)
            {
                SetGroupingFields(data, groupFields);
            }
        }
    }
    /// <summary>
    /// Makes a checkbox inside a DataGrid toggle on the first click. While the attached IsEnabled
    /// is true, a preview mouse-down on a CheckBox is handled here, and the checkbox is flipped in
    /// code.
    /// </summary>
    public class DataGridColumnWithCheckbox
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(DataGridColumnWithCheckbox), new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GeIsEnabled(DependencyObject dataGrid)
        {
            return (bool)dataGrid.GetValue(IsEnabledProperty);
        }
        public static void SetIsEnabled(DependencyObject dataGrid, bool value)
        {
            dataGrid.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)dep;
            // The handler is added when the property turns true and removed when it turns false;
            // the default false adds nothing.
            if ((bool)e.NewValue)
                dataGrid.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            else
                dataGrid.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element and stops at the nearest CheckBox, RadButton or
            // DataGridCell, so a checkbox inside a cell is found before the cell. A click that
            // reaches a RadButton or a cell first gets normal handling.
            DependencyObject clickedObject =
                   VisualTreeUtil.FindParent(e.OriginalSource as DependencyObject, d => d is CheckBox || d is Telerik.Windows.Controls.RadButton || d is DataGridCell);

            if (clickedObject is CheckBox)
            {
                // Handling the tunnelling event means the matching MouseLeftButtonDown is not
                // raised, so neither the grid nor the CheckBox processes this click itself.
                e.Handled = true;

                // Update the current row so everything is highlighted properly
                DataGridRow row = VisualTreeUtil.FindParent<DataGridRow>(e.OriginalSource as DependencyObject);
                if (row != null)
                {
                    DataGrid dataGrid = sender as DataGrid;
                    dataGrid.CurrentItem = row.DataContext;
                }

                CheckBox checkbox = (clickedObject as CheckBox);
                // IsChecked is bool?, so true and false swap while null stays null. Setting it
                // directly does not raise Click or run the CheckBox's Command.
                checkbox.IsChecked = !checkbox.IsChecked;
            }
        }
    }
    /// <summary>
    /// Multiplies fixed column widths by the display's DPI factor. Columns added while the grid
    /// already has a presentation source are scaled at once from the device transform. Columns
    /// added before that are only noted, and on Loaded every absolute-width column is scaled by the
    /// non-public static SystemParameters.DpiX divided by 96.
    /// </summary>
    public class DataGridResizeColumnsByDPI : Behavior<DataGrid>
    {
        /// <summary>
        /// Columns added before the grid had a presentation source. On Loaded the list only signals
        /// that scaling is pending, since the loop there runs over all grid columns.
        /// </summary>
        List<DataGridColumn> columns = new List<DataGridColumn>();
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Columns.CollectionChanged += Columns_CollectionChanged;
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.columns.Count > 0)
            {
                var dpiProperty = typeof(SystemParameters).GetProperty("DpiX", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                // For example, DpiX 144 gives 1.5, turning a width of 100 into 150. If the
                // property is not found, the factor is 1 and nothing changes.
                float dpi = dpiProperty != null ? (int)dpiProperty.GetValue(null, null) * 1f / 96 : 1f;
                // Only factors above 1 apply, so at 96 DPI or below widths stay as declared. Star,
                // Auto and size-to widths are not absolute and are never touched.
                if (dpi > 1f)
                {
                    foreach (var c in this.AssociatedObject.Columns)
                    {
                        if (c.Width.IsAbsolute)
                            c.Width = new DataGridLength(c.Width.Value * dpi);
                    }
                }
                // Clearing the list stops later Loaded events, such as after the grid is re-added
                // to a window, from scaling the widths again.
                this.columns.Clear();
            }
        }

        private void Columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Remove and Reset notifications carry no NewItems and are ignored.
            if (e.NewItems == null)
                return;

            var source = PresentationSource.FromVisual(AssociatedObject);
            // Without a presentation source the device transform is not available yet, so the
            // columns wait for Loaded.
            if (source != null)
            {
                // M11 of TransformToDevice is the horizontal logical-to-device factor used as
                // the multiplier.
                double dpiWidthFactor = source.CompositionTarget.TransformToDevice.M11;

                if (dpiWidthFactor > 1)
                {
                    foreach (DataGridColumn c in e.NewItems)
                    {
                        if (c.Width.IsAbsolute)
                            c.Width = new DataGridLength(c.Width.Value * dpiWidthFactor);
                    }
                }
            }
            else
            {
                foreach (DataGridColumn c in e.NewItems)
                {
                    this.columns.Add(c);
                }
            }    
                
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
            this.AssociatedObject.Columns.CollectionChanged -= Columns_CollectionChanged;
        }
    }

    /// <summary>
    /// Runs a command whenever the configured RoutedEvent reaches the associated element. The
    /// command is an attached property read from the behavior instance itself. It is executed with
    /// the RoutedEventArgs as its parameter, without a CanExecute check.
    /// </summary>
    public class RouteEventToCommandBehavior : Behavior<FrameworkElement>
    {
        public RoutedEvent RoutedEvent { get; set; }

        protected override void OnAttached()
        {
            var fe = AssociatedObject;
            if (fe == null)
                throw new InvalidOperationException();
            
            // RoutedEvent must be set before attaching, and a later change is not picked up.
            // Events already marked handled are not forwarded, because the handler is added
            // without handledEventsToo.
            if (RoutedEvent != null)
                fe.AddHandler(RoutedEvent, new RoutedEventHandler(OnRoutedEvent));
        }

        protected override void OnDetaching()
        {
            var fe = AssociatedObject;
            if (RoutedEvent != null)
                fe?.RemoveHandler(RoutedEvent, new RoutedEventHandler(OnRoutedEvent));
        }

        private void OnRoutedEvent(object sender, RoutedEventArgs args) 
        {
            // Read from this behavior, not from the associated element, so the command has to be
            // set on the behavior.
            var cmd = GetRoutedCommand(this);
            cmd?.Execute(args);
        }

        public static readonly DependencyProperty RoutedCommandProperty =
            DependencyProperty.RegisterAttached(
                nameof(RoutedCommand), 
                typeof(ICommand), 
                typeof(RouteEventToCommandBehavior));

        public static void SetRoutedCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(RoutedCommandProperty, value);
        }

        public static ICommand GetRoutedCommand(DependencyObject element)
        {
            return (ICommand)element.GetValue(RoutedCommandProperty);
        }
    }
}
