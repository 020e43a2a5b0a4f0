/*
 * Converts a shared-storages reply into a list of SharedStorageExtended and fills each item's
 * OwnerName from its owners. A failed typed reply, or one with a null result, copies its code and
 * messages. Any other reply becomes error -10000 with the reply's text.
 */
using System.Linq;

using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// The result handler of the share2-GetSharedStorages method.
    /// </summary>
    public class GetSharedStoragesResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            GetSharedStoragesSoapResult getSharedStoragesSoapResult = new GetSharedStoragesSoapResult();

            GetSharedStoragesResult result = serverResponse as GetSharedStoragesResult;
            if (result != null)
            {
                if (result.ResultCode == 0 && result.Result != null)
                {
                    // Each server item is wrapped in its own SharedStorageExtended, and the list
                    // keeps the order of the reply.
                    getSharedStoragesSoapResult.Result = result.Result.ToList().ConvertAll( ss => new SharedStorageExtended(ss));
                    getSharedStoragesSoapResult.Result.ForEach(delegate (SharedStorageExtended s)
                    {
                        if (s.Owners != null && s.Owners.Length > 0)
                        {
                            // Owners ["a", "b"] give OwnerName "a, b"; null or empty Owners leave
                            // OwnerName as the wrapper set it.
                            s.OwnerName = string.Join(", ", s.Owners);
                        }
                    });
                }
                else
                {
                    getSharedStoragesSoapResult.ErrorCode = result.ResultCode;
                    getSharedStoragesSoapResult.ErrorMessage = result.ErrorMessage;
                    getSharedStoragesSoapResult.ErrorDetails = result.ErrorDetails;
                }
            }
            else
            {
                getSharedStoragesSoapResult.ErrorCode = -10000;
                // A null reply gives an empty message through the ?? fallback.
                getSharedStoragesSoapResult.ErrorMessage = serverResponse?.ToString() ?? "";
            }
            return getSharedStoragesSoapResult;
        }
    }
}
