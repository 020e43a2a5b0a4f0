using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.SoapResults;
using System.Collections.Generic;
using System.Threading.Tasks;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IFavoritesApi"/>: the user's favourite items.
    /// </summary>
    public interface IFavoritesApi
    {
        Task<SoapResult<IEnumerable<FavoriteItem>>> GetFavoriteItems();

        Task<SoapResult<IEnumerable<ESFileInfo>>> AddFavouriteItems(string driveName, IEnumerable<string> items, string relPath);

        Task<YesNoSoapResult> DeleteFavouriteItems(int[] favouritesIds);
    }
}
