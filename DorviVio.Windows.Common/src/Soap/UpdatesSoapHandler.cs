/*
 * Wraps the updates SOAP service. Init points the inherited client at "Updates.asmx" with the
 * Updates client type. GetUpdateInfo and GetVersionChannels make blocking calls, and GetUpdates
 * and GetUpdateChannels run those calls on the thread pool through Task.Run. GetUpdateInfo always
 * sends the fixed application id and an options object that holds the optional channel id. The
 * first handler constructed is kept in the static Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using GalsaRio.Common.Services;
using GalsaRio.Log;
using GalsaRio.Common.Utils;

using DorviVio.Desktop.ApiClient;

using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.EsUpdates;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.ResultHandlers;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsStorage;

namespace DorviVio.Windows.Common.Soap
{
    public class UpdatesSoapHandler : SoapHandler, IUpdatesApi

    {
        private static readonly string APPLICATION_ID = "DorviVio_Desktop_Windows";
        private static readonly string METHOD_GET_UPDATE_INFO = "GetUpdateInfo";
        private static readonly string METHOD_GET_VERSION_CHANNELS = "GetVersionChannels";

        public static UpdatesSoapHandler Instance { get; private set; }

        public UpdatesSoapHandler(NetworkStatusService networkStatusService) : base(networkStatusService)

        {
            // Only the first handler constructed becomes Instance. Later ones work but are not
            // registered.
            if (Instance == null)
            { Instance = this; }
        }

        /// <summary>
        /// Re-running Init replaces fSoapClient with a fresh descriptor after the base setup takes
        /// the new URL.
        /// </summary>
        public void ReInit(string soapUrlBase)
        {
            Init(soapUrlBase);
        }
        public override void Init(string soapUrlBase)
        {
            base.Init(soapUrlBase);

            fSoapClient = new SoapClientInfo()
            {
                Path = "Updates.asmx",
                SoapClientType = typeof(Updates)
            };
        }

        public async Task<Application> GetUpdates(int? channelId = null)
        {
            var result = await Task.Run(() => { return GetUpdateInfo(channelId); });
            return result;
        }

        public Application GetUpdateInfo(int? channelId = null)
        {
            var res = new GetUpdateInfoResultHandler();
            var options = new GetUpdateInfoOptions() { ChannelId = channelId };
            var sr = CallSoapService(METHOD_GET_UPDATE_INFO, new object[] { APPLICATION_ID, options }, null, null, res.HandleResult);

            // A null sr gives null. A non-null Result that is not an Application makes the cast
            // throw InvalidCastException.
            return (Application)sr?.Result;
        }

        /// <summary>
        /// Set once the server shows it lacks GetVersionChannels. After that, every call returns
        /// null without contacting the server, and nothing in this class clears it.
        /// </summary>
        private bool fNoVersionChannels = false;

        public async Task<List<AppVersionChannelInfo>> GetUpdateChannels()
        {
            var result = await Task.Run(() => { return GetVersionChannels(); });
            return result;
        }

        public List<AppVersionChannelInfo> GetVersionChannels()
        {
            List<AppVersionChannelInfo> lResult = null;
            if (!fNoVersionChannels)
            {
                var res = new GetVersionChanneslResultHandler();
                var sr = CallSoapService(METHOD_GET_VERSION_CHANNELS, new object[] { }, null, null, res.HandleResult);

                // Success needs a non-null sr, ErrorCode 0 and a non-null Result. The returned
                // array is copied into a new list.
                if ((sr != null) && (sr.IsSuccess) && (sr.Result != null))
                {
                    var aResult = (AppVersionChannelInfo[])sr.Result;
                    lResult = new List<AppVersionChannelInfo>(aResult);
                }
                else
                {
                    fNoVersionChannels = (sr?.ErrorCode == SoapHandler.EXCEPTION_CODE_NO_METHOD_ERROR && sr?.ErrorMessage != null && 
                        sr?.ErrorMessage?.Contains($"http://tempuri.org/{METHOD_GET_VERSION_CHANNELS}") == true);

                    if (!fNoVersionChannels)
                    {
                        throw new SoapHandlerException(sr.ErrorMessage, sr);
                    }
                }
            }

            // Null is returned only while the channels method is known to be missing.
            return lResult;
        }

    }

}
