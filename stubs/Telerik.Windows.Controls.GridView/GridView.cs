// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.GridView): RadGridView as a plain WPF DataGrid, its columns and the filtering events the code handles, and RadTreeListView, whose namespace the code imports.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class RadGridView : DataGrid
    {
        public FilterDescriptorCollection FilterDescriptors { get; } = new FilterDescriptorCollection();

        // The filtering events XAML hooks (the grid's own filter UI raises them; nothing here does).
        public event System.EventHandler<GridViewFilteringEventArgs> Filtering;

        public event System.EventHandler<FilterOperatorsLoadingEventArgs> FilterOperatorsLoading;

        public event System.EventHandler<EditorCreatedEventArgs> FieldFilterEditorCreated;
    }

    public class GridViewColumn : DataGridTemplateColumn
    {
        public string UniqueName { get; set; }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewFilteringEventArgs : RoutedEventArgs
    {
        public IEnumerable<IFilterDescriptor> Added { get; } = new List<IFilterDescriptor>();

        public IEnumerable<IFilterDescriptor> Removed { get; } = new List<IFilterDescriptor>();
    }

    public class FilterOperatorsLoadingEventArgs : RoutedEventArgs
    {
        public GridViewColumn Column { get; }

        public Collection<FilterOperator> AvailableOperators { get; } = new Collection<FilterOperator>();

        public FilterOperator DefaultOperator1 { get; set; }

        public FilterOperator DefaultOperator2 { get; set; }
    }

    public class EditorCreatedEventArgs : RoutedEventArgs
    {
    }
}

namespace Telerik.Windows.Controls.TreeListView
{
    public class RadTreeListView : RadGridView
    {
    }
}
