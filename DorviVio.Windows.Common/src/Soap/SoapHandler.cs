/*
 * Calls SOAP web-service methods by name through reflection and turns each outcome into a
 * SoapResult. A call flows through CallSoapService, which picks an endpoint and generated client
 * type by the action's prefix in GetSoapClient and strips that prefix in GetActionName. It builds
 * a fresh client with URL, timeout and proxy, pads missing arguments, invokes the method, and
 * hands the raw return value to the caller's delegate in ProcessResult. ProcessException
 * classifies failures into the negative codes declared here, and transient network errors re-enter
 * CallSoapService with a higher subcall number. Init must set the base URL, and fSoapClient or the
 * prefix table must be filled, before any call.
 */
using GalsaRio.Log;
using GalsaRio.Common.Services;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.SoapResults;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;

namespace DorviVio.Windows.Common.Soap
{
    public class SoapHandler
    {
        /// <summary>
        /// These are client-side error codes. ProcessException starts from -10000 and replaces it
        /// only when a more specific case matches.
        /// </summary>
        public const int EXCEPTION_CODE_CALL_SOAP_ERROR = -10000;
        public const int EXCEPTION_CODE_ENDPOINT_NOT_FOUND = -10003;
        public const int EXCEPTION_CODE_NETWORK_ERROR = -10004;
        public const int EXCEPTION_CODE_NO_SERVICE_ERROR = -10005;
        public const int EXCEPTION_CODE_NO_METHOD_ERROR = -10006;
        public const int EXCEPTION_CODE_TLS_VERSION_ERROR = -10007;
        public const int EXCEPTION_CODE_COMMON_SSL_ERROR = -10008;

        public string SoapUrl { get; private set; } = null;

        /// <summary>
        /// Looked up by action name only to decide whether parameter values are masked in the debug
        /// log.
        /// </summary>
        protected Dictionary<string, SoapMethodInfo> fMethodSettings = new Dictionary<string, SoapMethodInfo>();
        /// <summary>
        /// Default per-client timeout in milliseconds, two minutes; a positive
        /// ISoapRequestParameters.Timeout overrides it for a single call.
        /// </summary>
        protected int fTimeout = 120000;
        /// <summary>
        /// Maps an action prefix, without its dot and compared case-insensitively, to the endpoint
        /// path and generated client type for actions carrying that prefix.
        /// </summary>
        protected Dictionary<string, SoapClientInfo> fSoapClientsByPrefix = new Dictionary<string, SoapClientInfo>();
        /// <summary>
        /// Endpoint used for any action whose prefix is absent or unknown; GetSoapClient throws
        /// when it is null.
        /// </summary>
        protected SoapClientInfo fSoapClient;
        protected Dictionary<string, MethodInfo> fAsyncMethods = new Dictionary<string, MethodInfo>();

        protected SoapProxyType fProxyType;

        protected string fProxyUrl;
        protected bool fProxyUseDefaultCredentials;
        protected string fProxyUsername;
        protected string fProxyPassword;

        protected NetworkStatusService NetworkWatcher { get; private set; }

        public bool IsAsyncAbort { get; set; } = false;

        public SoapHandler(NetworkStatusService networkStatusService)
        {
            NetworkWatcher = networkStatusService;
        }

        #region === Proxy ===

        /// <summary>
        /// Only stores the settings; they take effect in GetProxy for clients created after this
        /// call.
        /// </summary>
        public void SetUseProxy(SoapProxyType proxyType, string proxyUrl, bool useDefaultCredentials, string proxyUsername, string proxyPassword)
        {
            this.fProxyType = proxyType;

            this.fProxyUrl = proxyUrl;
            this.fProxyUseDefaultCredentials = useDefaultCredentials;
            this.fProxyUsername = proxyUsername;
            this.fProxyPassword = proxyPassword;

            Logger.LogD("ProxyType: {0}, ProxyUrl: {1}, UseDefaultCrenedials: {2}, ProxyUser: {3}, ProxyPassword: {4}", proxyType.ToString(), proxyUrl, useDefaultCredentials, this.fProxyUsername, string.IsNullOrEmpty(this.fProxyPassword) ? "<Empty>" : "<NotEmpty>");
        }

        /// <summary>
        /// For the system setting it keeps the client's own default proxy. For the custom setting
        /// it builds a WebProxy that bypasses local addresses, and for any other type it returns
        /// null, meaning a direct connection. Credentials are then set only on a non-null proxy:
        /// default network credentials take precedence over a username, and with neither nothing is
        /// set.
        /// </summary>
        public IWebProxy GetProxy(IWebProxy defaultProxy)
        {
            IWebProxy rProxy = defaultProxy;
            if (fProxyType == SoapProxyType.UseSystemProxy)
            {
                Logger.LogI("Using system proxy.");
            }
            else if (fProxyType == SoapProxyType.UseCustomProxy)
            {
                Logger.LogI("Using custom proxy: Url - {0}", this.fProxyUrl, this.fProxyUsername, string.IsNullOrEmpty(this.fProxyUsername) ? "NO" : "YES, password - " + (string.IsNullOrEmpty(this.fProxyPassword) ? "<Empty>" : "<NotEmpty>"));
                rProxy = new WebProxy(fProxyUrl, true);
            }
            else
            {
                Logger.LogI("Using direct connection.");
                rProxy = null;
            }

            if (rProxy != null)
            {
                if (fProxyUseDefaultCredentials)
                {
                    Logger.LogI("Using default credentials.");
                    rProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                else if (!string.IsNullOrEmpty(fProxyUsername))
                {
                    Logger.LogD("Using username/password: {0}/{1}", this.fProxyUsername, string.IsNullOrEmpty(fProxyPassword) ? "<Empty>" : "<NotEmpty>");
                    rProxy.Credentials = new NetworkCredential(fProxyUsername, fProxyPassword);
                }
            }

            return rProxy;
        }

        #endregion

        /// <summary>
        /// Hook for subclasses to inspect or replace an error result; the base only logs
        /// resultValue and returns soapResult unchanged.
        /// </summary>
        public virtual SoapResult ProcessSoapError(object resultValue, SoapResult soapResult)
        {
            this.LogD("resultValue = {0}", resultValue != null ? resultValue.ToString() : "<null>");
            return soapResult;
        }

        /// <summary>
        /// To handle standard exception cases and convert it to SoapResult
        /// </summary>
        public virtual SoapResult ProcessException(string actionName, object[] paramValues, object extraValue, ISoapRequestParameters requestParams,
            SoapResultHandlerDelegate resultHandler, int subcallNo, Exception ex)
        {
            String errorMessage = "";
            List<string> errorMessages = new List<string>();
            int errorCode = SoapHandler.EXCEPTION_CODE_CALL_SOAP_ERROR;

            if (ex != null)
            {
                bool isSslException = false;
                // Reflection wraps the service exception in TargetInvocationException, and tasks
                // wrap theirs in AggregateException, so one level is peeled off before
                // classification.
                Exception firstEx = ex;
                if (firstEx is TargetInvocationException || firstEx is AggregateException)
                    firstEx = firstEx.InnerException;

                // Walks the inner-exception chain for an IOException thrown from TLS stream code,
                // recognised by ".SslState." in its stack trace, and stops at the first hit.
                for (var exx = firstEx; exx != null; exx = exx.InnerException)
                {
                    isSslException = exx is IOException ioex && ioex.StackTrace.Contains(".SslState.");
                    if (isSslException) break;
                }

                // Network failures other than TLS ones are retried with subcallNo raised. A first
                // failure at 0 retries as 1, a second retries as 2, and at 2 the error is
                // classified instead, so an action runs at most three times.
                if (!isSslException && IsNetworkError(firstEx) && subcallNo < 2)
                {
                    return CallSoapService(actionName, paramValues, extraValue, requestParams, resultHandler, ++subcallNo);
                }

                // Handle exceptions
                if (firstEx is System.ServiceModel.EndpointNotFoundException ||
                    (!(firstEx is WebException) && firstEx is InvalidOperationException) ||
                    firstEx is WebException wex1 && wex1.Response != null)
                {
                    // This group covers endpoint failures, InvalidOperationExceptions that are not
                    // WebExceptions, and WebExceptions that carried an HTTP response. It is
                    // checked first, so a WebException with a response never reaches the message
                    // checks below.
                    errorCode = SoapHandler.EXCEPTION_CODE_ENDPOINT_NOT_FOUND;
                } else if (firstEx is WebException || firstEx is IOException || firstEx is SocketException || firstEx is System.Web.Services.Protocols.SoapException)
                {
                    // Only transport-level exceptions are inspected by message text; any other
                    // exception keeps the -10000 default.
                    if (firstEx.Message.Contains("404: Not Found"))
                    {
                        errorCode = SoapHandler.EXCEPTION_CODE_NO_SERVICE_ERROR;
                    }
                    else if (firstEx.Message.Contains("Server did not recognize the value of HTTP Header SOAPAction:"))
                    {
                        errorCode = SoapHandler.EXCEPTION_CODE_NO_METHOD_ERROR;
                    }
                    else if (isSslException)
                    {
                        // Reached only for TLS cases whose message names neither a 404 nor an
                        // unknown SOAPAction.
                        errorCode = SoapHandler.EXCEPTION_CODE_COMMON_SSL_ERROR;
                    }
                    else
                        errorCode = SoapHandler.EXCEPTION_CODE_NETWORK_ERROR;
                }

                // ErrorMessage keeps only the unwrapped outer message, while ErrorDetails lists it
                // and every inner exception with type name and stack trace.
                errorMessage = firstEx.Message;

                errorMessages.Add(firstEx.GetType().Name + ": " + firstEx.Message +
                    "\r\n  StackTrace:\r\n" + firstEx.StackTrace);

                for (; firstEx.InnerException != null; firstEx = firstEx.InnerException)
                {
                    errorMessages.Add(firstEx.InnerException.GetType().Name + ": " + firstEx.InnerException.Message +
                        "\r\n  StackTrace:\r\n" + firstEx.InnerException.StackTrace);
                }
            }

            // Tests the original exception rather than the unwrapped one; a thread abort keeps its
            // message but drops the details.
            if (ex is System.Threading.ThreadAbortException)
            {
                errorMessages.Clear();
            }

            string errorDetails = string.Join("\r\n", errorMessages);
            // The first argument packs code, message and details into one semicolon-separated
            // string, e.g. "-10004;message;details". With ex null the result has code -10000 and
            // empty message and details.
            return ProcessSoapError(errorCode + ";" + errorMessage + ";" + errorDetails,
                new SoapResult()
                {
                    ErrorCode = errorCode,
                    ErrorMessage = errorMessage,
                    ErrorDetails = errorDetails
                }
            );
        }

        /// <summary>
        /// The base only records the URL; subclasses override it to fill fSoapClient and the prefix
        /// table.
        /// </summary>
        public virtual void Init(string soapUrlBase)
        {
            this.SoapUrl = soapUrlBase;
        }

        /// <summary>
        /// Generated client types need a public parameterless constructor; extraValue is unused
        /// here but reaches overrides.
        /// </summary>
        protected virtual SoapHttpClientProtocol InstantiateSoapClient(Type soapType, object extraValue)
        {
            ConstructorInfo constructor = soapType.GetConstructor(new Type[0]);
            if (constructor == null)
            {
                Logger.Warn("No constructor found!");
                throw new ArgumentException("soapType must be of auto generated soap Web Reference type and have Constructor with no parameters");
            }

            SoapHttpClientProtocol soapClient = (SoapHttpClientProtocol)constructor.Invoke(new object[0]);



            return soapClient;
        }

        /// <summary>
        /// Joins base URL and asmx name, adding one slash only when missing, e.g. ".../svc" and
        /// "ad.asmx" give ".../svc/ad.asmx". Each call creates a new client with the default
        /// timeout and the proxy from GetProxy.
        /// </summary>
        protected virtual SoapHttpClientProtocol CreateSoapClient(string soapUrlBase, string asmxName, Type soapType, object extraValue)
        {
            Logger.Info("soapUrlBase - " + soapUrlBase + ", asmxName - " + asmxName + ", soapType - " + (soapType != null ? soapType.Name : "null"));

            if (string.IsNullOrEmpty(soapUrlBase)) throw new ArgumentNullException("soapUrlBase");
            if (string.IsNullOrEmpty(asmxName)) throw new ArgumentNullException("asmxName");
            if (soapType == null) throw new ArgumentNullException("soapType");

            SoapHttpClientProtocol soapClient = InstantiateSoapClient(soapType, extraValue);
            string url = soapUrlBase;
            if (!url.EndsWith("/")) url = url + "/";
            url = url + asmxName;
            soapClient.Url = url;
            soapClient.Timeout = fTimeout;
            soapClient.Proxy = GetProxy(soapClient.Proxy);

            return soapClient;
        }


        /// <summary>
        /// An action such as "AD.LoginWS" matches key "AD" case-insensitively, while an action with
        /// no prefix or an unknown one uses fSoapClient. A new client is created on every call.
        /// </summary>
        protected virtual SoapHttpClientProtocol GetSoapClient(string actionName, ISoapRequestParameters requestParams, object extraValue)
        {
            SoapHttpClientProtocol soapClient = null;

            // Get right instance of soap class.
            Match prefixMatch = Regex.Match(actionName, @"^[a-zA-Z0-9_]+\.");
            SoapClientInfo currentSoapClient = null;
            if (prefixMatch.Success)
            {
                foreach (string key in fSoapClientsByPrefix.Keys)
                {
                    if (actionName.ToLower().StartsWith(key.ToLower() + "."))
                    {
                        currentSoapClient = fSoapClientsByPrefix[key];
                        break;
                    }
                }
            }
            if (currentSoapClient == null)
                currentSoapClient = fSoapClient;

            if (currentSoapClient == null) throw new Exception("SoapClient property not initialized!.");

            soapClient = CreateSoapClient(SoapUrl, currentSoapClient.Path,
                currentSoapClient.SoapClientType, extraValue);

            if (soapClient != null && (requestParams != null) && (requestParams.Timeout > 0))
            {
                soapClient.Timeout = requestParams.Timeout;
            }

            return soapClient;
        }


        /// <summary>
        /// Strips a matched prefix and its dot, e.g. "ad.LoginWS" with key "AD" becomes "LoginWS"
        /// via Substring(2 + 1). An unknown prefix leaves the name whole, so the method lookup in
        /// CallSoapService then finds nothing.
        /// </summary>
        protected virtual string GetActionName(string actionName)
        {
            string rActionName = actionName;
            Match prefixMatch = Regex.Match(actionName, @"^[a-zA-Z0-9_]+\.", RegexOptions.IgnoreCase);
            if (prefixMatch.Success)
            {
                foreach (string key in fSoapClientsByPrefix.Keys)
                {
                    if (actionName.ToLower().StartsWith(key.ToLower() + "."))
                    {
                        rActionName = actionName.Substring(key.Length + 1);
                        break;
                    }
                }

            }

            return rActionName;
        }

        /// <summary>
        /// Starts a first attempt with subcallNo 0, the count ProcessException uses to limit
        /// retries.
        /// </summary>
        protected virtual SoapResult CallSoapService(string actionName, object[] paramValues, object extraValue, ISoapRequestParameters requestParams, SoapResultHandlerDelegate resultHandler)
        {
            return CallSoapService(actionName, paramValues, extraValue, requestParams, resultHandler, 0);
        }

        protected virtual SoapResult CallSoapService(string actionName, object[] paramValues, object extraValue, ISoapRequestParameters requestParams, SoapResultHandlerDelegate resultHandler, int subcallNo)
        {
            var rResult = new SoapResult();

            // Parameter values of actions marked IsAuth in fMethodSettings are logged as
            // asterisks.
            string paramValuesString = paramValues != null ? (fMethodSettings.ContainsKey(actionName) && fMethodSettings[actionName].IsAuth) ? "*****"
                : string.Join(" :: ", paramValues.ToList().ConvertAll<string>((p) => p != null ? p.EsOptionsPropertiesToString() : "<null>")) : "no params";

            this.LogD("actionName - {0}, subcallNo - {1}, paramValues - {2}", actionName, subcallNo, paramValuesString);

            SoapHttpClientProtocol soapClient = GetSoapClient(actionName, requestParams, extraValue);

            string methodName = GetActionName(actionName);
            if (string.IsNullOrEmpty(methodName)) throw new ArgumentNullException("actionName");
            if (soapClient == null) return null;

            // Looks up a public instance method on the generated client by the stripped name. A
            // missing method throws outside the try, so it reaches the caller instead of becoming
            // a SoapResult.
            var info = soapClient.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod);
            if (info == null)
            {
                throw new SoapActionNotFoundException(actionName);
            }

            try
            {
                // Throwing inside the try turns an unavailable network into a network-error
                // SoapResult without contacting the server. The SoapHandlerException branch below
                // copies its codes and does not retry.
                if (!NetworkWatcher.IsAvailable)
                {
                    throw new SoapHandlerException(LocaleStrings.Instance.GenericNetworkError, SoapHandler.EXCEPTION_CODE_NETWORK_ERROR, LocaleStrings.Instance.GenericNetworkError, "");
                }

                object result = null;

                // Fix for ParameterCount mismatch when params count from Services are more than expected.
                ParameterInfo[] parameters = info.GetParameters();
                object[] invokeParamValues = paramValues;
                // When the generated method takes more parameters than were supplied, the missing
                // trailing ones are filled with null for reference types. The listed value types
                // get a zero-like value, and enums get their first declared value. E.g. three
                // values for a four-parameter method ending in a bool gain false at index 3.
                if (parameters != null && paramValues != null && parameters.Length > paramValues.Length)
                {
                    List<object> newParamValues = new List<object>(paramValues);
                    for (int i = newParamValues.Count; i < parameters.Length; i++)
                    {
                        var param = parameters[i];
                        if (param.ParameterType.IsValueType)
                        {
                            if (param.ParameterType.Equals(typeof(Boolean)))
                            {
                                newParamValues.Add(false);
                            }
                            else if (param.ParameterType.Equals(typeof(Byte)))
                            {
                                newParamValues.Add(0);
                            }
                            else if (param.ParameterType.Equals(typeof(Char)))
                            {
                                newParamValues.Add('\0');
                            }
                            else if (param.ParameterType.Equals(typeof(Decimal)))
                            {
                                newParamValues.Add(0.0M);
                            }
                            else if (param.ParameterType.Equals(typeof(Double)))
                            {
                                newParamValues.Add(0.0d);
                            }
                            else if (param.ParameterType.Equals(typeof(Single)))
                            {
                                newParamValues.Add(0.0f);
                            }
                            else if (param.ParameterType.Equals(typeof(Int32)))
                            {
                                newParamValues.Add(0);
                            }
                            else if (param.ParameterType.Equals(typeof(Int64)))
                            {
                                newParamValues.Add(0L);
                            }
                            else if (param.ParameterType.IsEnum)
                            {
                                newParamValues.Add(param.ParameterType.GetEnumValues().GetValue(0));
                            }
                            else if (param.ParameterType.Equals(typeof(DateTime)))
                            {
                                newParamValues.Add(DateTime.MinValue);
                            }
                        }
                        else
                        {
                            newParamValues.Add(null);
                        }
                    }
                    invokeParamValues = newParamValues.ToArray();
                }

                // Any exception thrown by the service call arrives wrapped in
                // TargetInvocationException, which ProcessException unwraps.
                result = info.Invoke(soapClient, invokeParamValues);

                string responseString = result != null ? result.EsOptionsPropertiesToString() : "<null>";
                this.LogD("actionName - {0}, response - {1}", actionName, responseString);
                // ProcessResult receives the padded array, whereas the retry path in
                // ProcessException gets the caller's original array.
                return ProcessResult(actionName, invokeParamValues, extraValue, result, requestParams, resultHandler, subcallNo);
            }
            catch (Exception ex)
            {
                this.LogE("actionName - {0}, +++++++++ Error occured", ex, actionName);

                try
                {
                    this.LogD("actionName - {0}, +++++++++ Aborting request!", actionName);
                    // Abort cancels any pending request on this client; an abort failure is only
                    // logged, so error handling continues.
                    soapClient.Abort();
                    this.LogD("actionName - {0}, +++++++++ Request aborted!", actionName);
                }
                catch (Exception ex2)
                {
                    Logger.Warn("actionName - {0}, +++++++++ Request NOT aborted!", ex2, actionName);
                }

                rResult = new SoapResult();

                // ProcessResultException carries its own SoapResult, and SoapHandlerException
                // supplies its code fields directly. Anything else is classified, and possibly
                // retried, by ProcessException.
                if (ex is DorviVio.Windows.Common.Exceptions.ProcessResultException)
                {
                    DorviVio.Windows.Common.Exceptions.ProcessResultException epr = ex as DorviVio.Windows.Common.Exceptions.ProcessResultException;
                    rResult = ProcessSoapError(epr.ResultValue, epr.SoapResult);
                }
                else if (ex is DorviVio.Windows.Common.Exceptions.SoapHandlerException)
                {
                    DorviVio.Windows.Common.Exceptions.SoapHandlerException epr = ex as DorviVio.Windows.Common.Exceptions.SoapHandlerException;
                    rResult.ErrorCode = epr.ErrorCode;
                    rResult.ErrorMessage = epr.ErrorMessage;
                    rResult.ErrorDetails = epr.ErrorDetails;
                }
                else
                {
                    rResult = ProcessException(actionName, paramValues, extraValue, requestParams, resultHandler, subcallNo, ex);
                }

                // Covers a null from any branch, e.g. a ProcessSoapError override returning null;
                // runs of two or more line breaks in the stack trace collapse to one newline.
                if (rResult == null)
                    rResult = new SoapResult()
                    {
                        ErrorCode = SoapHandler.EXCEPTION_CODE_CALL_SOAP_ERROR,
                        ErrorMessage = ex.Message,
                        ErrorDetails = Regex.Replace(ex.StackTrace, "[\\r\\n]{2,}", "\n")
                    };

                this.LogE("Error calling soap service action:\n Action - '{0}', ErrorCode - '{1}', ErrorMessage - '{2}',\n StackTrace:\r\n{3}", actionName, rResult.ErrorCode, rResult.ErrorMessage, rResult.ErrorDetails);
                return rResult;
            }
        }

        /// <summary>
        /// Convenience overload that starts the subcall count at 0.
        /// </summary>
        protected virtual SoapResult ProcessResult(string actionName, object[] paramValues, object extraValue, object resultValue, ISoapRequestParameters requestParams, SoapResultHandlerDelegate resultHandler)
        {
            return ProcessResult(actionName, paramValues, extraValue, resultValue, requestParams, resultHandler, 0);
        }

        /// <summary>
        /// Converts the raw return value through resultHandler; with no handler the result is null,
        /// which CallSoapService returns unchanged.
        /// </summary>
        protected virtual SoapResult ProcessResult(string actionName, object[] paramValues, object extraValue, object resultValue,
            ISoapRequestParameters requestParams, SoapResultHandlerDelegate resultHandler, int subcallNo)
        {
            SoapResult rSoapResult = null;
            if (resultHandler != null)
            {
                rSoapResult = resultHandler(resultValue);
            }

            return rSoapResult;
        }

        /// <summary>
        /// Decides whether ProcessException retries. SoapHandlerException counts only with the
        /// network-error code, and WebException and SocketException only for the listed transport
        /// statuses. Any IOException always counts, and every other exception never does.
        /// </summary>
        public static bool IsNetworkError(Exception ex)
        {
            bool rIsNetworkError = false;
            if (ex is DorviVio.Windows.Common.Exceptions.SoapHandlerException)
            {
                DorviVio.Windows.Common.Exceptions.SoapHandlerException epr = ex as DorviVio.Windows.Common.Exceptions.SoapHandlerException;
                rIsNetworkError = epr.ErrorCode == SoapHandler.EXCEPTION_CODE_NETWORK_ERROR;
            }
            else if (ex is WebException)
            {
                WebException wex = ex as WebException;
                rIsNetworkError =
                    wex.Status == WebExceptionStatus.ConnectFailure ||
                    wex.Status == WebExceptionStatus.ConnectionClosed ||
                    wex.Status == WebExceptionStatus.KeepAliveFailure ||
                    wex.Status == WebExceptionStatus.NameResolutionFailure ||
                    wex.Status == WebExceptionStatus.PipelineFailure ||
                    wex.Status == WebExceptionStatus.ProxyNameResolutionFailure ||
                    wex.Status == WebExceptionStatus.ReceiveFailure ||
                    wex.Status == WebExceptionStatus.SecureChannelFailure ||
                    wex.Status == WebExceptionStatus.SendFailure ||
                    wex.Status == WebExceptionStatus.ServerProtocolViolation ||
                    wex.Status == WebExceptionStatus.Timeout ||
                    wex.Status == WebExceptionStatus.TrustFailure ||
                    wex.Status == WebExceptionStatus.UnknownError;
            }
            else if (ex is SocketException)
            {
                SocketException sex = ex as SocketException;
                rIsNetworkError =
                    sex.SocketErrorCode == SocketError.AddressNotAvailable ||
                    sex.SocketErrorCode == SocketError.ConnectionRefused ||
                    sex.SocketErrorCode == SocketError.ConnectionReset ||
                    sex.SocketErrorCode == SocketError.HostDown ||
                    sex.SocketErrorCode == SocketError.HostNotFound ||
                    sex.SocketErrorCode == SocketError.HostUnreachable ||
                    sex.SocketErrorCode == SocketError.NetworkDown ||
                    sex.SocketErrorCode == SocketError.NetworkReset ||
                    sex.SocketErrorCode == SocketError.NetworkUnreachable ||
                    sex.SocketErrorCode == SocketError.NotConnected ||
                    sex.SocketErrorCode == SocketError.NotInitialized ||
                    sex.SocketErrorCode == SocketError.NotSocket ||
                    sex.SocketErrorCode == SocketError.OperationAborted ||
                    sex.SocketErrorCode == SocketError.ProcessLimit ||
                    sex.SocketErrorCode == SocketError.ProtocolOption ||
                    sex.SocketErrorCode == SocketError.SocketError ||
                    sex.SocketErrorCode == SocketError.SystemNotReady ||
                    sex.SocketErrorCode == SocketError.TimedOut ||
                    sex.SocketErrorCode == SocketError.TooManyOpenSockets ||
                    sex.SocketErrorCode == SocketError.TryAgain ||
                    sex.SocketErrorCode == SocketError.VersionNotSupported ||
                    sex.SocketErrorCode == SocketError.WouldBlock;
            }
            else if (ex is System.IO.IOException)
            {
                rIsNetworkError = true;
            }
            else
                return false;

            return rIsNetworkError;
        }
    }
}
