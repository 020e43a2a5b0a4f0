/*
 * Message carrying a watches item; unlike the favourites message, the item can be replaced after
 * construction.
 */
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;

namespace DorviVio.Windows.Explorer.Messages
{
    public class UpdateMonitorItemMessage
    {
        public WatchesItemEx WatchesItem { get; set; }

        public UpdateMonitorItemMessage(WatchesItemEx watchesItem)
        {
            WatchesItem = watchesItem;
        }
    }
}
