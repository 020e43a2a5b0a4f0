/*
 * Wraps a StorageAccess value as a selectable list item whose display text is the value's own
 * ToString result.
 */
using DorviVio.Desktop.ApiClient.Model;

namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    public class SelectPermissionItem
    {
        /// <summary>
        /// Computed on each read, so it follows any later assignment to Value.
        /// </summary>
        public string Name
        {
            get
            {
                return Value.ToString();
            }
        }

        public DorviVio.Windows.Common.Provision.StorageAccess Value { get; set; }

        public SelectPermissionItem(DorviVio.Windows.Common.Provision.StorageAccess value) {
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
