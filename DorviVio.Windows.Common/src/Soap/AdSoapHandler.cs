/*
 * Specializes the generic SOAP caller for directory logins. Init sends actions prefixed "AD." to
 * ad.asmx and all others to DorviVioAD.asmx. Each client created carries the process's Windows
 * credentials, and also an auth-data constructor argument when the share handler holds a token
 * pair and a server key. LoginWS and LoginMobile first call the newer AD service. When the error
 * message matches one of three absence markers, they switch to the older method and record that in
 * a flag, so later calls skip the newer one. ProcessException turns an "Unauthorized." failure of
 * any login action into a typed invalid-credentials result.
 */
using GalsaRio.Log;
using GalsaRio.Common.Services;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Web.Services.Protocols;

namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Routes "AD."-prefixed actions to ad.asmx and all other actions to DorviVioAD.asmx. Each
    /// directory login tries the newer AD service first, then falls back to the older method.
    /// </summary>
    public class AdSoapHandler : SoapHandler
    {
        /// <summary>
        /// These are the action names passed to CallSoapService. The "AD." ones route through the
        /// prefix table built in Init and lose the prefix before the method lookup, so "AD.LoginWS"
        /// invokes LoginWS on the ad.asmx client.
        /// </summary>
        private static readonly string METHOD_LOGIN_WS = "LoginWS";
        private static readonly string METHOD_LOGIN_MOBILE = "LoginMobile";
        private static readonly string METHOD_LOGIN_MOBILE2 = "LoginMobile2";
        private static readonly string METHOD_AD2_LOGIN_WS = "AD.LoginWS";
        private static readonly string METHOD_AD2_LOGIN_STORAGE = "AD.LoginStorage";

        /// <summary>
        /// Builds a fresh DorviVioAD client on every access, because "LoginWS" has no prefix and
        /// GetSoapClient falls back to fSoapClient.
        /// </summary>
        public DorviVio.Windows.Common.EsAD.DorviVioAD SoapClient => (DorviVio.Windows.Common.EsAD.DorviVioAD)base.GetSoapClient(METHOD_LOGIN_WS, null, null);
        protected DorviVio.Windows.Common.EsAD2.AD fSoapClient2;
        /// <summary>
        /// Set once a login has fallen back to the older method; while true, LoginWS or LoginMobile
        /// skip the AD service call entirely.
        /// </summary>
        private bool fNoADLoginWS = false;
        private bool fNoADLoginStorage = false;

        /// <summary>
        /// Chooses LoginMobile2 instead of LoginMobile as the older storage-login method.
        /// </summary>
        public bool UseLogin2 { get; set; } = false;

        /// <summary>
        /// Supplies the token, secret token, server key, track id and the logout-from-other-devices
        /// choice used below. It may be null, in which case the auth constructor is skipped and the
        /// logout option defaults to false.
        /// </summary>
        public ShareSoapHandler ShareSoapHandler { get; set; }

        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently constructed handler.
        /// </summary>
        public static AdSoapHandler Instance { get; private set; }

        public AdSoapHandler(NetworkStatusService networkStatusService) : base(networkStatusService)
        {
            Instance = this;
        }

        public override void Init(string soapUrlBase)
        {
            base.Init(soapUrlBase);

            // Clearing this flag lets the next LoginWS try AD.LoginWS again against the new base
            // URL.
            fNoADLoginWS = false;

            // The prefix table is rebuilt rather than appended to, so a second Init does not add a
            // duplicate "AD" key, which Dictionary.Add would reject.
            fSoapClientsByPrefix.Clear();
            fSoapClientsByPrefix.Add("AD", new SoapClientInfo() { Path = "ad.asmx", SoapClientType = typeof(DorviVio.Windows.Common.EsAD2.AD) });

            fSoapClient = new SoapClientInfo() { Path = "DorviVioAD.asmx", SoapClientType = typeof(DorviVio.Windows.Common.EsAD.DorviVioAD) };
        }

        protected override SoapHttpClientProtocol InstantiateSoapClient(Type soapType, object extraValue)
        {
            // The auth-data constructor is used only when Token and SecretToken are both non-null
            // and ServerKey is non-empty. Otherwise, or when the generated type has no constructor
            // taking SoapClientAuthData, the base parameterless constructor is used.
            if (ShareSoapHandler?.Token != null && ShareSoapHandler?.SecretToken != null)
            {
                if (!string.IsNullOrEmpty(ShareSoapHandler?.ServerKey))
                {
                    ConstructorInfo constructor = soapType.GetConstructor(new Type[] {
                        typeof(SoapClientAuthData) });
                    if (constructor != null)
                    {
                        return (SoapHttpClientProtocol)constructor.Invoke(new object[] { new SoapClientAuthData() {
                            // TrackId becomes 0 when ShareSoapHandler is null.
                            Token = ShareSoapHandler?.Token.ToString(), SecretToken = ShareSoapHandler?.SecretToken.ToString(), ServerKey = ShareSoapHandler?.ServerKey, TrackId = ShareSoapHandler?.NextTrackId ?? 0
                        } });
                    }
                    else
                        return base.InstantiateSoapClient(soapType, extraValue);
                }
            }
            return base.InstantiateSoapClient(soapType, extraValue);
        }

        protected override SoapHttpClientProtocol CreateSoapClient(string soapUrlBase, string asmxName, Type soapType, object extraValue)
        {
            SoapHttpClientProtocol rClient = base.CreateSoapClient(soapUrlBase, asmxName, soapType, extraValue);

            if (rClient != null)
            {
                // Sends the current Windows user's default credentials, and PreAuthenticate makes
                // later requests send the authorization header without waiting for a challenge.
                rClient.UseDefaultCredentials = true;
                rClient.PreAuthenticate = true;
            }

            return rClient;
        }

        public override SoapResult ProcessException(string actionName, object[] paramValues, object extraValue, ISoapRequestParameters requestParams, SoapResultHandlerDelegate resultHandler, int subcallNo, Exception ex)
        {
            // Only the five login actions map an "Unauthorized." response to an
            // invalid-credentials result. Every other exception falls through to the base
            // classification.
            if (actionName == METHOD_LOGIN_WS || actionName == METHOD_AD2_LOGIN_WS || 
                actionName == METHOD_LOGIN_MOBILE || actionName == METHOD_LOGIN_MOBILE2 ||
                actionName == METHOD_AD2_LOGIN_STORAGE)
            {
                // Catch wrong username/password exception.
                if (ex is TargetInvocationException && ex.InnerException is WebException && ex.InnerException.Message.Contains("Unauthorized."))
                {
                    this.LogE("AD Auth Invalid User or Password DETECTED!");
                    // The two share-login actions get a ShareLoginSoapResult; the three
                    // storage-login actions get a StorageLoginSoapResult instead.
                    if (actionName == METHOD_LOGIN_WS || actionName == METHOD_AD2_LOGIN_WS)
                    {
                        return new ShareLoginSoapResult()
                        {
                            ErrorCode = EXCEPTION_CODE_CALL_SOAP_ERROR,
                            ErrorMessage = ex.InnerException.Message,
                            ErrorDetails = ex.InnerException.StackTrace,
                            Result = ShareLoginStatus.InvalidUsernameOrPassword,
                            Token = null
                        };
                    }
                    else
                    {
                        return new StorageLoginSoapResult()
                        {
                            ErrorCode = EXCEPTION_CODE_CALL_SOAP_ERROR,
                            ErrorMessage = ex.InnerException.Message,
                            ErrorDetails = ex.InnerException.StackTrace,
                            Result = StorageLoginStatus.InvalidUsernameOrPassword
                        };

                    }
                }
            }

            return base.ProcessException(actionName, paramValues, extraValue, requestParams, resultHandler, subcallNo, ex);
        }

        #region ============= Methods ==============

        /// <summary>
        /// Tries AD.LoginWS with a LoginOptions object carrying device data, capability flags, the
        /// client key and the optional token. It then falls back to the older LoginWS with only
        /// serial, type and version. The result comes from resultHandler via ProcessResult, or from
        /// the error handling in CallSoapService.
        /// </summary>
        public SoapResult LoginWS(string deviceSerial, string deviceType, string appVersion, string deviceName, 
            string deviceSystem, Guid? token, string clientKey, SoapResultHandlerDelegate resultHandler)
        {
            SoapResult soapResult = null;

            if (!fNoADLoginWS)
            {
                soapResult = base.CallSoapService(METHOD_AD2_LOGIN_WS, new object[]{
                    new DorviVio.Windows.Common.EsAD2.LoginOptions()
                    {
                        DeviceID = deviceSerial,
                        DeviceType = deviceType,
                        AppVersion = appVersion,
                        DeviceName = deviceName,
                        DeviceSystem = deviceSystem,
                        HTTPResponseType = DorviVio.Windows.Common.EsAD2.HTTPResponseType.XML,
                        SupportViewerPermissions = true,
                        SupportExternalGroups = true,
                        SupportDownloadPermissions = true,
                        SupportDeleteSharedLinksPrompt = true,
                        SupportBackgroundMove = true,
                        LogoutFromAllDevices = ShareSoapHandler?.IsForceLogoutFromOtherDevices ?? false,
                        Key = clientKey,
                        Token = token != null ? token.ToString() : null,
                    }
                }, null, null, resultHandler);
            }

            // Because && binds tighter than ||, the fallback runs in two cases: the flag is
            // already set, or the AD call failed with a message naming a 404, an
            // InvalidOperationException or an unrecognised LoginWS SOAPAction. Any other error is
            // returned as is.
            if (fNoADLoginWS || soapResult.ErrorCode != 0 && soapResult.ErrorMessage != null && (
                soapResult.ErrorMessage.Contains("404: Not Found") || soapResult.ErrorMessage.StartsWith("InvalidOperationException:") ||
                soapResult.ErrorMessage.Contains("Server did not recognize the value of HTTP Header SOAPAction: http://tempuri.org/LoginWS.")))
            {
                // The flag stays set until Init, so later logins go straight to the older method.
                fNoADLoginWS = true;
                // The older method receives three arguments; if its generated signature takes
                // more, CallSoapService pads the rest with default values.
                soapResult = base.CallSoapService(METHOD_LOGIN_WS, new object[] { deviceSerial, deviceType, appVersion }, null, null, resultHandler);
            }

            return soapResult;
        }

        /// <summary>
        /// Follows the same two-stage pattern as LoginWS for a storage login. It first calls
        /// AD.LoginStorage with URL, storage type name, token and shared/id options, then
        /// LoginMobile or LoginMobile2 with just URL, type and token.
        /// </summary>
        public SoapResult LoginMobile(StorageInfo storageInfo, string esToken, SoapResultHandlerDelegate resultHandler)
        {
            SoapResult soapResult = null;

            if (!fNoADLoginStorage)
            {
                soapResult = base.CallSoapService(METHOD_AD2_LOGIN_STORAGE, new object[] {
                    storageInfo.Url,
                    storageInfo.Type.ToString(),
                    esToken,
                    new DorviVio.Windows.Common.EsAD2.LoginStorageOptions()
                    {
                        SharedStorage = storageInfo.IsShared,
                        StorageId = storageInfo.Id
                    }
                }, null, null, resultHandler);
            }

            // The fallback markers match those of LoginWS, except that the SOAPAction text names
            // LoginStorage.
            if (fNoADLoginStorage || soapResult.ErrorCode != 0 && soapResult.ErrorMessage != null && (
                soapResult.ErrorMessage.Contains("404: Not Found") || soapResult.ErrorMessage.StartsWith("InvalidOperationException:") ||
                soapResult.ErrorMessage.Contains("Server did not recognize the value of HTTP Header SOAPAction: http://tempuri.org/LoginStorage.")))
            {
                // Remembered like fNoADLoginWS, so later storage logins skip AD.LoginStorage.
                fNoADLoginStorage = true;
                soapResult = base.CallSoapService(UseLogin2 ? METHOD_LOGIN_MOBILE2 : METHOD_LOGIN_MOBILE, new object[] { storageInfo.Url, storageInfo.Type.ToString(), esToken }, null, null, resultHandler);
            }

            return soapResult;
        }

        #endregion
    }
}
