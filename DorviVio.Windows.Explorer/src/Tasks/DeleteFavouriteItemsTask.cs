/*
 * Removes the favourites of the selected items on the server in one call. On success it clears
 * each item's favourite id and announces the change through the messenger. Single items and empty
 * lists are ignored.
 */
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using System.Linq;


namespace DorviVio.Windows.Explorer.Tasks
{
    public class DeleteFavouriteItemsTask : FileActivityTask
    {
        private IMessenger _messenger;
        private readonly IFavoritesApi _favoritesApi;

        public DeleteFavouriteItemsTask(FileActivityItem item, IMessenger messenger, IFavoritesApi favoritesApi) : base(item)
        {
            _messenger = messenger;
            _favoritesApi = favoritesApi;
        }

        protected override void Process()
        {
            if (cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            var stroageItems = (Item as MultiItemsFileActivityItem)?.StorageItems;
            if (stroageItems == null || stroageItems.Count < 1)
            {
                return;
            }

            // Only items with a FavoriteId contribute ids, and Cast<int> unboxes the non-null
            // values. If no item has one, an empty array is still sent.
            var idsToDelete =
                stroageItems.Where(i => i.FavoriteId.HasValue).Select(i => i.FavoriteId).Cast<int>().ToArray();

            // Blocks on the API task.
            SoapResult result = _favoritesApi.DeleteFavouriteItems(idsToDelete).Result;

            // On failure nothing changes locally. On success every item in the list gets both
            // messages, including items that had no favourite id.
            if (result.IsSuccess)
            {
                foreach (var item in stroageItems)
                {
                    _messenger.Send(new UpdateStorageItemMessage(item,
                        _item => { _item.FavoriteId = null; },
                        item.Title));

                    _messenger.Send(new UpdateFavouritesItemMessage(
                        new FavouriteItemEx(
                            new DorviVio.Windows.Common.EsShare2.FavoriteItem { URL = item.FileUrl }, item)));
                }
            }
        }
    }
}
