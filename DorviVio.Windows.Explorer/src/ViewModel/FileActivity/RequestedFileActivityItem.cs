using DorviVio.Windows.Explorer.ViewModel.Notifications;
using PostSharp.Patterns.Model;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity
{
    /// <summary>
    /// Adds no properties of its own. It exists as a separate type so requested items can be told
    /// apart from other shared items.
    /// </summary>
    public class RequestedFileActivityItem : SharedFileActivityItem
    {
        public RequestedFileActivityItem()
        {
        }

        /// <summary>The activity on a file uploaded to a file request.</summary>
        public RequestedFileActivityItem(DorviVio.Windows.Explorer.ViewModel.SharedFiles.SharedFileItem requestedItem) : base(requestedItem)
        {
        }
    }
}
