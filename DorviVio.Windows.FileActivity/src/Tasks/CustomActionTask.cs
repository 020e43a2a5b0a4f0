/*
 * Runs the item's custom action as a task, passing the item itself; it does nothing when no action
 * is set.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;

namespace DorviVio.Windows.FileActivity.Tasks
{
    public class CustomActionTask : FileActivityTask
    {
        public CustomActionTask(FileActivityItem item) : base(item)
        {

        }

        protected override void Process()
        {
            Item.CustomAction?.Action?.Invoke(Item);
        }
    }
}
