// Stand-in for Telerik UI for WPF (Telerik.Windows.Data): the filter descriptors and operators the code reads.
using System.Collections.ObjectModel;

namespace Telerik.Windows.Data
{
    public enum FilterOperator
    {
        IsLessThan,
        IsEqualTo,
        IsGreaterThan,
        StartsWith
    }

    public interface IFilterDescriptor
    {
    }

    public class FilterDescriptor : IFilterDescriptor
    {
        public string Member { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }
    }

    /// <summary>The grid's filters; no filter UI listens here, so suspending its notices changes nothing.</summary>
    public class FilterDescriptorCollection : ObservableCollection<IFilterDescriptor>
    {
        public void SuspendNotifications() { }
    }
}
