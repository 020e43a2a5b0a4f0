/*
 * Runs text searches through the search SOAP service (Search.asmx) as the ISearchApi and returns
 * ESFileInfo lists. The async Search first resolves a drive name to its storage settings through
 * the StorageSoapHandler. It then calls the synchronous Search, which packs the text and a
 * SearchOptions object into the request and parses the reply with a GetFilesResultHandler. Auth
 * data comes from the StorageSoapHandler, while tokens and login go through the ShareSoapHandler,
 * so both setters must be called before searching a named drive.
 */
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsSearch;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.ResultHandlers;
using DorviVio.Windows.Common.SoapResults;
using GalsaRio.Common.Services;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;

namespace DorviVio.Windows.Common.Soap
{
    public class SearchSoapHandler : DorviVioSoapHandler, ISearchApi
    {
        private const string METHOD_SEARCH = "Search";

        private StorageSoapHandler fStorageSoapHandler = null;
        private ShareSoapHandler fShareSoapHandler = null;

        public StorageSoapHandler StorageSoapHandler { set => fStorageSoapHandler = value; }
        public ShareSoapHandler ShareSoapHandler { set => fShareSoapHandler = value; }


        /// <summary>
        /// Holds the first instance constructed; later constructions leave it unchanged.
        /// </summary>
        public static SearchSoapHandler Instance { get; private set; }

        public SearchSoapHandler(NetworkStatusService networkStatusService) : base(networkStatusService)
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public override void Init(string soapUrlBase)
        {
            base.Init(soapUrlBase);

            this.fSoapClientsByPrefix.Clear();

            fSoapClient = new SoapClientInfo() { Path = "Search.asmx", SoapClientType = typeof(SearchWS) };
        }


        /// <summary>
        /// Passes no drive id or path and sharedDrive false, leaving the scope to the service;
        /// isRecursive is passed through.
        /// </summary>
        public List<ESFileInfo> SearchAllDrives(string searchText, bool isRecursive = true)
        {
            return Search(searchText, null, null, false, isRecursive);
        }

        public async Task<SoapResult<IEnumerable<ESFileInfo>>> Search(string query, string driveName, string drivePath)
        {
            return await Task.Run(() =>
            {
                // A null or empty driveName skips the settings lookup and gives a null drive id
                // with sharedDrive false, the ?? false covering the null settings. Otherwise
                // GetStorageSettings supplies the Id and IsShared values.
                var storageSettings = !string.IsNullOrEmpty(driveName) ? fStorageSoapHandler.GetStorageSettings(driveName) : null;

                var files = Search(query, string.IsNullOrEmpty(driveName) ? (int?)null : storageSettings.Id, drivePath, storageSettings?.IsShared ?? false, true);

                // Only Result is filled; the error fields stay at their defaults.
                return new SoapResult<IEnumerable<ESFileInfo>>()
                {
                    Result = files
                };
            });
        }

        public List<ESFileInfo> Search(string searchText, int? driveId, string drivePath, bool sharedDrive=false, bool isRecursive=true)
        {
            // PageNum 0 with PageSize int.MaxValue requests every match as a single page.
            object[] parameters = new object[]
            {
                searchText,
                new SearchOptions()
                {
                    PageNum = 0,
                    PageSize = int.MaxValue,
                    DriveId = driveId,
                    DrivePath = drivePath,
                    SharedDrive = sharedDrive,
                    IsRecursive = isRecursive
                }
            };
            var resultsHandler = new GetFilesResultHandler("", "", new System.Version(0, 0), "", false, false);

            // The direct cast requires the call to yield a GetFilesSoapResult; its ErrorCode is
            // not checked here and Result is returned as is.
            var result = (GetFilesSoapResult)CallSoapServiceForSpecificResult(METHOD_SEARCH, parameters, null, null, resultsHandler, typeof(GetFilesSoapResult));

            return result.Result;
        }

        public override SoapClientAuthData GetAuthData(object extraValue)
        {
            // Null-conditional: returns null when no StorageSoapHandler is assigned.
            return fStorageSoapHandler?.GetAuthData(extraValue);
        }

        protected override string GetToken(object extraValue)
        {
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
