using DorviVio.Windows.Common.EsHistory;
using DorviVio.Windows.Common.SoapResults;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Interfaces
{
    /// <summary>
    /// Defines the <see cref="IHistoryApi"/>: the user's recently used items.
    /// </summary>
    public interface IHistoryApi
    {
        Task<SoapResult<IEnumerable<HistoryFileInfo>>> GetHistoryItems();

        Task<YesNoSoapResult> ClearHistory(int[] historyItemIds = null);
    }
}
