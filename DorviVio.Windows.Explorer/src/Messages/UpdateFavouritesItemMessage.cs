/*
 * Message carrying a favourite item; the constructor sets it, and only the class itself can
 * replace it.
 */
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;

namespace DorviVio.Windows.Explorer.Messages
{
    public class UpdateFavouritesItemMessage
    {
        public FavouriteItemEx FavouriteItem { get; private set; }

        public UpdateFavouritesItemMessage(FavouriteItemEx favouriteItem)
        {
            FavouriteItem = favouriteItem;
        }
    }
}
