/*
 * Pairs an item with its DbItemChange; without arguments Change stays None and Item is null or the
 * type's default.
 */
namespace DorviVio.Windows.LocalStore.Messaging
{
    public class DbItemMessage<TItem>
    {
        public DbItemMessage()
        {

        }
        public DbItemMessage(TItem item, DbItemChange change)
        {
            Item = item;
            Change = change;
        }


		public DbItemChange Change { get; set; } = DbItemChange.None;
        public TItem Item { get; set; } = default(TItem);
    }
}
