// Stand-in for Telerik UI for WPF (Telerik.Windows.Data): the filter descriptors and operators the code reads.
using System.Collections.ObjectModel;

namespace Telerik.Windows.Data
{
    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        DoesNotContain,
        IsContainedIn,
        IsNotContainedIn,
        IsNull,
        IsNotNull,
        IsEmpty,
        IsNotEmpty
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

    /// <summary>The grid's filters; SuspendNotifications holds change notices until ResumeNotifications.</summary>
    public class FilterDescriptorCollection : ObservableCollection<IFilterDescriptor>
    {
        public bool IsSuspended { get; private set; }

        public void SuspendNotifications() => IsSuspended = true;

        public void ResumeNotifications() => IsSuspended = false;
    }
}
