/*
 * Marks a batch of storage items as favourites on the server and reports the outcome to the UI
 * through the messenger. Process takes the items from a multi-item activity, derives the drive and
 * relative path from the first item, and blocks on the favourites API. It then sends every item an
 * update that sets or clears its favourite id. Each item the server echoed back also gets a
 * favourites-list entry built from its own metadata.
 */
using System;
using System.Linq;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using GalaSoft.MvvmLight.Messaging;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class AddFavouriteItemsTask : FileActivityTask
    {
        private IMessenger _messenger;
        private readonly IFavoritesApi _favoritesApi;

        public AddFavouriteItemsTask(FileActivityItem item, IMessenger messenger, IFavoritesApi favoritesApi)
            : base(item)
        {
            _messenger = messenger;
            _favoritesApi = favoritesApi;
        }

        protected override void Process()
        {
            // A cancelled task makes no server call and sends no messages.
            if (cancellationTokenSource.IsCancellationRequested)
                return;

            // Only a MultiItemsFileActivityItem carries the batch; any other item type, or an
            // empty list, ends the task with nothing sent.
            var items = (Item as MultiItemsFileActivityItem)?.StorageItems;
            if (items == null || items.Count < 1)
                return;

            string relativePath;
            string serverName;
            // Drive name and relative path come from the first item alone, so the whole batch is
            // sent under that item's drive and folder.
            items[0].GetStorageItemPath(out relativePath, out serverName);

            // Blocks the task thread on the async call; each item is identified to the server by
            // its FileUrl.
            var savedItems = _favoritesApi.AddFavouriteItems(driveName: serverName, items: items.Select(i => i.FileUrl).ToList(),
                    relPath: relativePath).Result.Result;

            // save item favourites
            if (savedItems != null && savedItems.Count() > 0)
            {
                ESFileInfo fileInfo = null;
                foreach (var item in items)
                {
                    // Server results are matched back to local items by RelativePath; an item with
                    // no match gets a null fileInfo.
                    fileInfo = savedItems.FirstOrDefault(f => f.RelativePath.Equals(item.RelativePath));
                    // Sent for every item, matched or not, so an unmatched item has its FavoriteId
                    // set to null.
                    _messenger.Send(new UpdateStorageItemMessage(item, _item => _item.FavoriteId = fileInfo?.FavoriteId, item.Title));
                    if (fileInfo == null)
                        continue;

                    // Without a root or storage info, the drive info falls back to OwnWrite
                    // access, id 0, not shared and a null name.
                    var si = item.Root?.StorageInfo;
                    var favouriteItem = new FavoriteItem
                    {
                        CreatedAt = item.Created,
                        DriveInfo = new ESDriveInfo
                        {
                            Access = (StorageAccess?)si?.Access ?? StorageAccess.OwnWrite,
                            Id = si?.Id ?? 0,
                            IsShared = si?.IsShared ?? false,
                            Name = si?.Name
                        },
                        FavoriteId = item.FavoriteId.Value,
                        FileName = item.Title,
                        IsFolder = item.IsFolder,
                        ItemModifiedDate = item.Modified,
                        Location = item.FullPathNoRoot,
                        Name = item.Title,
                        Size = item.Size,
                        UpdatedAt = item.Modified,
                        URL = item.FileUrl
                    };
                    var favouriteItemEx = new FavouriteItemEx(favouriteItem, item);
                    _messenger.Send(new UpdateFavouritesItemMessage(favouriteItemEx));
                }
            }
        }
    }
}
