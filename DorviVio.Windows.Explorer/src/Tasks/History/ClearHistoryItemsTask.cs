/*
 * Clears history entries through the history API as a file activity task. It gathers the favorite
 * ids of the task item's storage items and passes them in one call, blocking until that call ends.
 */
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;
using System.Linq;

namespace DorviVio.Windows.Explorer.Tasks.History;

public class ClearHistoryItemsTask : FileActivityTask
{
    private static Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IHistoryApi _historyApi;

    public ClearHistoryItemsTask(FileActivityItem item, IHistoryApi historyApi) : base(item)
    {
        _historyApi = historyApi;
    }

    protected override void Process()
    {
        if (cancellationTokenSource.IsCancellationRequested)
        {
            return;
        }

        // ids stays null when the item is not a multi-item activity or has no storage items, and
        // that null is passed to ClearHistory unchanged.
        int[] ids = null;

        var items = (Item as MultiItemsFileActivityItem)?.StorageItems;

        if (items != null && items.Count > 0)
        {
            // Items without a favorite id are skipped, so ids can be empty even when items exist;
            // the HasValue filter also keeps Cast<int> from meeting a null.
            ids = items.Where(i => i.FavoriteId.HasValue).Select(i => i.FavoriteId).Cast<int>().ToArray();
        }

        var result = _historyApi.ClearHistory(ids).Result;
    }
}
