using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.SoapResults;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="ICheckedOutApi"/>: the files the user has checked out.
    /// </summary>
    public interface ICheckedOutApi
    {
        Task<SoapResult<IEnumerable<CheckedOutUserFileInfo>>> GetCheckedOutItems();
    }
}
