/*
 * Exposes the history SOAP service (History.asmx) as the IHistoryApi, for reading the history list
 * and clearing all or some of its items. The async methods run the synchronous calls on a
 * thread-pool task. Each synchronous call builds an options object and passes it, with a result
 * handler, to the base class's CallSoapServiceForSpecificResult; a nonzero ErrorCode is handed to
 * ThrowDorviVioError. Tokens, login status and login come from the ShareSoapHandler, so that
 * property must be assigned before any call that needs them.
 */
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsHistory;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.ResultHandlers;
using DorviVio.Windows.Common.SoapResults;
using GalsaRio.Common.Services;
using System.Net;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Soap
{
    public class HistorySoapHandler : DorviVioSoapHandler, IHistoryApi
    {
        private const string METHOD_GET_HISTORY = "GetHistory";
        private const string METHOD_CLEAR_HISTORY = "ClearHistory";

        private StorageSoapHandler fStorageSoapHandler = null;
        private ShareSoapHandler fShareSoapHandler = null;

        public StorageSoapHandler StorageSoapHandler { set => fStorageSoapHandler = value; }
        public ShareSoapHandler ShareSoapHandler { set => fShareSoapHandler = value; }


        /// <summary>
        /// Holds the first instance constructed; later constructions leave it unchanged.
        /// </summary>
        public static HistorySoapHandler Instance { get; private set; }

        public HistorySoapHandler(NetworkStatusService networkStatusService) : base(networkStatusService)
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// base.Init runs first, then the prefix map is cleared and one client entry is set, so
        /// whatever the base put in fSoapClientsByPrefix is dropped and fSoapClient names
        /// History.asmx.
        /// </summary>
        public override void Init(string soapUrlBase)
        {
            base.Init(soapUrlBase);

            this.fSoapClientsByPrefix.Clear();

            fSoapClient = new SoapClientInfo() { Path = "History.asmx", SoapClientType = typeof(DorviVio.Windows.Common.EsHistory.History) };
        }

        public override SoapClientAuthData GetAuthData(object extraValue)
        {
            // Null-conditional: returns null when no ShareSoapHandler has been assigned.
            return fShareSoapHandler?.GetAuthData(extraValue);
        }


        public async Task<SoapResult<System.Collections.Generic.IEnumerable<HistoryFileInfo>>> GetHistoryItems()
        {
            return await Task.Run(() =>
            {
                var getHistoryResult = GetHistory();

                // Copies ResultCode, message, details and list from the GetHistoryResult; these
                // are its own fields, distinct from the service-level ErrorCode already checked in
                // GetHistory.
                return new SoapResult<System.Collections.Generic.IEnumerable<HistoryFileInfo>>()
                {
                    ErrorCode = getHistoryResult.ResultCode,
                    ErrorMessage = getHistoryResult.ErrorMessage,
                    ErrorDetails = getHistoryResult.ErrorDetails,
                    Result = getHistoryResult.Result
                };
            });
        }

        public GetHistoryResult GetHistory()
        {
            GetHistoryOptions options = new GetHistoryOptions()
            {
                UseLimit = true
            };

            SoapResult result = CallSoapServiceForSpecificResult(METHOD_GET_HISTORY, new object[] { options }, null, null, new GetHistoryResultHandler(), typeof(SoapResult));

            if (result.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_GET_HISTORY, result);
            }

            // The as-cast yields null if the handler produced some other result type.
            return result.Result as GetHistoryResult;
        }

        public async Task<YesNoSoapResult> ClearHistory(int[] historyItemIds = null)
        {
            return await Task.Run(() =>
            {
                return _ClearHistory(historyItemIds) as YesNoSoapResult;
            });
        }

        public SoapResult _ClearHistory(int[] historyItemIds = null)
        {
            ClearHistoryOptions options = new ClearHistoryOptions();
            // A null array means clear everything, while any array sends ClearAll = false with its
            // ids. For example, ClearHistory() sends ClearAll = true with no ids,
            // ClearHistory(new[] { 3, 7 }) sends ClearAll = false with ids 3 and 7, and an empty
            // array sends ClearAll = false with no ids.
            options.ClearAll = historyItemIds == null;
            options.HistoryItemIds = historyItemIds;

            SoapResult result = CallSoapServiceForSpecificResult(METHOD_CLEAR_HISTORY, new object[] { options }, null, null, new YesNoResultHandler(), typeof(YesNoSoapResult));

            if (result.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_CLEAR_HISTORY, result);
            }

            return result;
        }

        protected override string GetToken(object extraValue)
        {
            // Unlike GetAuthData, these three delegate without a null check, so an unassigned
            // ShareSoapHandler throws NullReferenceException here.
            return fShareSoapHandler.GetToken();
        }

        protected override bool GetLoginStatus(object extraValue)
        {
            return fShareSoapHandler.GetLoginStatusWrap(extraValue);
        }

        protected override bool DoLoginInternal(NetworkCredential credentials, object extraValue)
        {
            return fShareSoapHandler.DoLoginInternalWrap(credentials, extraValue);
        }
    }
}
