/*
 * Base for service-specific SOAP handlers that adds login, token refresh and error parsing to the
 * generic SoapHandler. Every reply passes through ProcessResult: on the first attempt an
 * invalid-token reply triggers a relogin, the old token in the parameters is swapped for the new
 * one and the call is repeated once with subcall number 1; otherwise a string reply not starting
 * with "0;" is parsed as a "code;message;details" error. The CallSoapServiceForSpecificResult
 * helpers turn a wrong result type or a nonzero code into a thrown exception. Logins are
 * serialised through a lock object, and the last credentials are kept as a private copy for
 * relogins.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Web.Services.Protocols;

using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.ResultHandlers;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.EsAD2;
using GalsaRio.Common.Services;

using GalsaRio.Log;

namespace DorviVio.Windows.Common.Soap
{
    public abstract class DorviVioSoapHandler : SoapHandler
    {
        /// <summary>
        /// In the code shown these flags are only ever cleared, through ResetBlockLogin.
        /// </summary>
        protected bool fIsLoginBlocked = false;
        protected bool fIsAdLoginBlocked = false;

        /// <summary>
        /// Private copy of the credentials last given to SetCredentials; DoLogin(extraValue) logs
        /// in with it.
        /// </summary>
        protected NetworkCredential fLastCredentials = null;

        protected abstract bool GetLoginStatus(object extraValue);
        protected abstract bool DoLoginInternal(NetworkCredential credentials, object extraValue);

        public virtual bool IsSecureLogin { get; set; }
        public AdSoapHandler AdSoapHandler { get; set; }

        private object oLoginLock = new object();

        #region CTOR

        public DorviVioSoapHandler(NetworkStatusService networkStatusService)
            : base(networkStatusService)
        {
        }

        #endregion // CTOR

        /// <summary>
        /// Prefers a proxy constructor taking SoapClientAuthData when auth data is available; if
        /// either the data or such a constructor is missing, the base instantiation is used.
        /// </summary>
        protected override SoapHttpClientProtocol InstantiateSoapClient(Type soapType, object extraValue)
        {
            var clientAuthData = GetAuthData(extraValue);
            var constructorInfo = soapType.GetConstructor(new[] { typeof(SoapClientAuthData) });

            if (clientAuthData != null && constructorInfo != null)
                return (SoapHttpClientProtocol)constructorInfo.Invoke(new object[] { clientAuthData });
            return base.InstantiateSoapClient(soapType, extraValue);
        }

        protected override SoapHttpClientProtocol CreateSoapClient(string soapUrlBase, string asmxName, Type soapType, object extraValue)
        {
            var proto = base.CreateSoapClient(soapUrlBase, asmxName, soapType, extraValue);
            // With SSO the proxy sends the process's default Windows credentials, and
            // PreAuthenticate lets it send them on later requests without waiting for a challenge.
            if (proto != null && IsUseSSO)
            {
                this.LogI($"Set {nameof(IsUseSSO)} = {IsUseSSO}");
                proto.UseDefaultCredentials = true;
                proto.PreAuthenticate = true;
            }

            return proto;
        }

        public bool IsSso => this.IsUseSSO;

        public virtual bool IsUseSSO { get; set; }
        public virtual bool IsOAuth { get; set; }


        /// <summary>
        /// Returns a new object so callers cannot alter the stored credentials; null when none are
        /// set.
        /// </summary>
        public NetworkCredential GetLastCredentials()
        {
            if (fLastCredentials == null)
                return null;
            return new NetworkCredential(fLastCredentials.UserName, fLastCredentials.SecurePassword);
        }

        public bool IsAdLoginBlocked => fIsAdLoginBlocked;
        public bool IsLoginBlocked => fIsLoginBlocked;

        public void ResetBlockLogin()
        {
            fIsAdLoginBlocked = false;
            fIsLoginBlocked = false;
        }

        public virtual void SetCredentials(NetworkCredential credentials)
        {
            // A change of user name or password, or null on either side, clears both blocked
            // flags; setting the same user and password again leaves any block in place.
            if (fLastCredentials == null || credentials == null || fLastCredentials.UserName != credentials.UserName || fLastCredentials.Password != credentials.Password)
            {
                ResetBlockLogin();
            }

            // Stored as a new NetworkCredential rather than the caller's object.
            if (credentials != null)
                fLastCredentials = new NetworkCredential(credentials.UserName, credentials.SecurePassword);
            else
                fLastCredentials = null;
        }

        #region Error processing
        /// <summary>
        /// Called from the base class; fromParent true skips the result log and stops a parse
        /// failure from calling back into ProcessSoapError.
        /// </summary>
        public override SoapResult ProcessSoapError(object resultValue, SoapResult soapResult)
        {
            return ProcessDorviVioError((string)resultValue, soapResult, true);
        }

        protected SoapResult ProcessDorviVioError(string res, SoapResult soapResult)
        {
            return ProcessDorviVioError(res, soapResult, false);
        }

        protected SoapResult ProcessDorviVioError(string res, SoapResult soapResult, bool fromParent)
        {
            if (!fromParent)
            {
                this.LogI("Result - {0}", res);
            }
            var resultStr = res;
            if (resultStr == null)
                resultStr = "-10002;Unknown error";

            // Writes into the given result when there is one, otherwise into a new SoapResult.
            var err = soapResult != null ? soapResult : new SoapResult();
            try
            {
                ParseDorviVioSoapResult(resultStr, err);
            }
            catch (Exception ex)
            {
                this.LogI("Exception - {0}: {1}", ex.GetType().Name, ex.Message);

                if (!fromParent)
                {
                    // Only a direct call retries through ProcessSoapError, which parses again with
                    // fromParent true, so the retry happens at most once.
                    err = ProcessSoapError(res, soapResult);
                }
            }
            return err;
        }

        static internal void ParseDorviVioSoapResult(string resultStr, SoapResult err)
        {
            // Field 0 must be an integer (Int32.Parse throws otherwise), field 1 is the message,
            // and all later fields are joined with spaces; e.g. "-5;Denied;a;b" gives code -5,
            // message "Denied", details "a b". Fields not present leave err's values untouched.
            var parts = resultStr.Split(";".ToCharArray());
            if (parts.Length > 0)
            {
                err.ErrorCode = Int32.Parse(parts[0]);
                if (parts.Length > 1)
                {
                    err.ErrorMessage = parts[1];
                    if (parts.Length > 2)
                    {
                        err.ErrorDetails = String.Join(" ", parts.Skip(2));
                    }
                }
            }
        }

        /// <summary>
        /// Always throws: code -7 becomes a restricted-folder exception, anything else a
        /// SoapHandlerException whose message is the server's message if non-empty, else a
        /// formatted summary.
        /// </summary>
        protected virtual void ThrowDorviVioError(string actionName, SoapResult result)
        {
            if (result.ErrorCode == -7)
            {
                throw new DorviVioRestrictedFolderException("Restricted folder exception", result);
            }

            var message = !String.IsNullOrEmpty(result.ErrorMessage) ? result.ErrorMessage : String.Format(
                                   "Error occured calling WS method '{0}'\n Code - {1}\n Message - {2}\n Details - {3}",
                                   actionName, result.ErrorCode, result.ErrorMessage, result.ErrorDetails);

            // These three codes replace the message with localized text and also write it into
            // result.ErrorMessage, so the result carried by the exception shows the same text.
            if (result.ErrorCode == -634)
            {
                message = LocaleStrings.Instance.LoginStatusNoPermissions;
                result.ErrorMessage = message;
            }
            else if (result.ErrorCode == EXCEPTION_CODE_TLS_VERSION_ERROR)
            {
                message = LocaleStrings.Instance.TlsProtocolError;
                result.ErrorMessage = message;
            }
            else if (result.ErrorCode == EXCEPTION_CODE_COMMON_SSL_ERROR)
            {
                message = LocaleStrings.Instance.CommonSslProtocolError;
                result.ErrorMessage = message;
            }

            throw new SoapHandlerException(message, result);
        }

        #endregion //Error processing

        #region Authorisation

        /// <summary>
        /// Null by default, which makes InstantiateSoapClient fall back to the base construction.
        /// </summary>
        public virtual SoapClientAuthData GetAuthData(object extraValue)
        {
            return null;
        }

        /// <summary>
        /// ProcessResult calls this around every relogin, so a derived handler whose replies can
        /// report an invalid token must override it.
        /// </summary>
        protected virtual string GetToken(object extraValue)
        {
            throw new NotSupportedException();
        }
        #endregion Authorisation

        /// <summary>
        /// Under SSO, a non-auth method whose reflective call fails with a WebException containing
        /// "Unauthorized." is turned into a "-1;" reply, which ProcessResult reads as an invalid
        /// token and answers with a relogin; every other exception goes to the base handling.
        /// </summary>
        public override SoapResult ProcessException(string actionName, object[] paramValues, object extraValue, ISoapRequestParameters requestParams, SoapResultHandlerDelegate resultHandler, int subcallNo, Exception ex)
        {
            if (IsUseSSO)
            {
                if (!fMethodSettings.ContainsKey(actionName) || !fMethodSettings[actionName].IsAuth)
                {
                    this.LogI("{0} - {1}, {2} - {3}, Exception - {4}, InnerException - {5}: {6}"
                        , nameof(IsUseSSO), IsUseSSO, nameof(actionName), actionName, ex.GetType().Name, ex.InnerException != null ? ex.InnerException.GetType().Name : string.Empty,
                        ex.InnerException != null ? ex.InnerException.Message : string.Empty);

                    if (ex is TargetInvocationException && ex.InnerException is WebException && ex.InnerException.Message.Contains("Unauthorized."))
                    {
                        return ProcessResult(actionName, paramValues, extraValue, "-1;", requestParams, resultHandler, subcallNo);
                    }
                }
            }
            return base.ProcessException(actionName, paramValues, extraValue, requestParams, resultHandler, subcallNo, ex);
        }

        protected override SoapResult ProcessResult(string actionName, object[] paramValues, object extraValue, object resultValue, ISoapRequestParameters requestParams, SoapResultHandlerDelegate resultHandler, int subcallNo)
        {
            string chkVal;
            // Relogin is tried only on the first attempt; the repeated call passes 1, so a second
            // invalid-token reply goes to the normal checks instead of looping.
            if (subcallNo == 0)
            {
                var isTokenInvalid = CheckSoapResultForInvalidToken(actionName, resultValue);
                if (isTokenInvalid)
                {
                    // Read before relogin so the old value can still be found in the parameters
                    // afterwards.
                    string oldToken = GetToken(extraValue);
                    this.LogI("isTokenInvalid - " + isTokenInvalid + ", Doing relogin");
                    var bOk = DoRelogin(actionName, paramValues, extraValue);
                    if (bOk)
                    {
                        string newToken = GetToken(extraValue);
                        this.LogI("relogin success.");

                        // Under secure login the token in the parameters is blanked instead of
                        // replaced with the new one.
                        ReplaceTokenInParams(paramValues, oldToken, IsSecureLogin ? "" : newToken);

                        // The repeated call runs back through this method with subcallNo 1, and
                        // its processed result is returned as is.
                        return CallSoapService(actionName, paramValues, extraValue, requestParams, resultHandler, 1);
                    }

                }
            }

            chkVal = CheckDorviVioResultSuccess(actionName, extraValue, resultValue);
            if ((!string.IsNullOrEmpty(chkVal)))
            {
                ProcessDorviVioError(chkVal, null);
            }
            return base.ProcessResult(actionName, paramValues, extraValue, resultValue, requestParams, resultHandler, 0);
        }

        /// <summary>
        /// A string extraValue is handed to the login; any other value, null included, logs in with
        /// null. Both use the stored last credentials.
        /// </summary>
        protected virtual bool DoRelogin(string actionName, object[] paramValues, object extraValue)
        {
            if (extraValue is string)
            {
                return DoLogin((object)(string)extraValue);
            }
            return DoLogin();
        }

        /// <summary>
        /// For non-auth methods, a string reply starting with neither "0;" nor an XML declaration
        /// is returned as error text; e.g. "-3;Not found" is returned, "0;ok" gives null.
        /// </summary>
        protected virtual string CheckDorviVioResultSuccess(string actionName, object extraValue, object resultValue)
        {
            if (!fMethodSettings.ContainsKey(actionName) || !fMethodSettings[actionName].IsAuth)
            {
                if (typeof(string).IsInstanceOfType(resultValue) && !resultValue.ToString().StartsWith("0;") && !resultValue.ToString().StartsWith("<?xml "))
                {
                    return (string)resultValue;
                }
            }
            return null;
        }

        /// <summary>
        /// A plain string parameter equal to a non-empty old token is swapped for the new token,
        /// while any ESOptions from the three handled namespaces gets the new Token whatever it
        /// held. Elements are changed in place, so the caller's array carries the new token into
        /// the repeated call.
        /// </summary>
        protected void ReplaceTokenInParams(object[] paramValues, string oldToken, string newToken)
        {
            if (paramValues != null)
            {
                for (var i = 0; i < paramValues.Length; i++)
                {
                    if (!string.IsNullOrEmpty(oldToken) && paramValues[i] is string && ((string)paramValues[i]) == oldToken)
                    {
                        this.LogI("Found old token in parameters, do replace it with new value.");
                        paramValues[i] = newToken;
                    }
                    else if (paramValues[i] != null)
                    {
                        if (paramValues[i] is ESOptions)
                        {
                            var esOptions = paramValues[i] as EsAD2.ESOptions;
                            this.LogI("Found old token in parameters (ESOptions), do replace it with new value.");
                            esOptions.Token = newToken;
                        }
                        else if (paramValues[i] is EsShare2.ESOptions)
                        {
                            var esOptions = paramValues[i] as EsShare2.ESOptions;
                            this.LogI("Found old token in parameters (ESOptions), do replace it with new value.");
                            esOptions.Token = newToken;
                        }
                        else if (paramValues[i] is EsStorage.ESOptions)
                        {
                            var esOptions = paramValues[i] as EsStorage.ESOptions;
                            this.LogI("Found old token in parameters (ESOptions), do replace it with new value.");
                            esOptions.Token = newToken;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For non-auth methods, a null reply, a "-1;" or "-207;" string, or a listed ESResult with
        /// code -1 counts as an invalid token; -207 also counts for the workflows and storage
        /// results. Auth methods never trigger relogin.
        /// </summary>
        protected virtual bool CheckSoapResultForInvalidToken(string actionName, object resultValue)
        {
            if (!fMethodSettings.ContainsKey(actionName) || !fMethodSettings[actionName].IsAuth)
            {
                return (resultValue == null ||
                        (typeof(string).IsInstanceOfType(resultValue) && (resultValue.ToString().StartsWith("-1;"))) ||
                        (typeof(string).IsInstanceOfType(resultValue) && (resultValue.ToString().StartsWith("-207;"))) ||
                        (resultValue is EsAD2.ESResult && (resultValue as EsAD2.ESResult).ResultCode == -1) ||
                        (resultValue is EsShare.ESResult && (resultValue as EsShare.ESResult).ResultCode == -1) ||
                        (resultValue is EsShare2.ESResult && (resultValue as EsShare2.ESResult).ResultCode == -1) ||
                        (resultValue is EsMobile.ESResult && (resultValue as EsMobile.ESResult).ResultCode == -1) ||
                        (resultValue is EsSearch.ESResult && (resultValue as EsSearch.ESResult).ResultCode == -1) ||
                        (resultValue is EsHistory.ESResult && (resultValue as EsHistory.ESResult).ResultCode == -1) ||
                        (resultValue is EsTrackChanges.ESResult && (resultValue as EsTrackChanges.ESResult).ResultCode == -1) ||
                        (resultValue is EsWorkflows.ESResult && (resultValue as EsWorkflows.ESResult).ResultCode == -1) ||
                        (resultValue is EsWorkflows.ESResult && (resultValue as EsWorkflows.ESResult).ResultCode == -207) ||
                        (resultValue is Backups.ESResult && (resultValue as Backups.ESResult).ResultCode == -1) ||
                        (resultValue is EsStorage.ESResult && (resultValue as EsStorage.ESResult).ResultCode == -1) ||
                        (resultValue is EsStorage.ESResult && (resultValue as EsStorage.ESResult).ResultCode == -207)
                        );
            }
            return false;
        }

        #region Calling SOAP service with result handler

        /// <summary>
        /// Runs the synchronous call on a thread-pool thread; its exceptions surface when the task
        /// is awaited.
        /// </summary>
        protected async Task<SoapResult> CallSoapServiceForSpecificResultAsync(string actionName, object[] paramValues, object extraValue, ISoapRequestParameters requestParams, SoapResultHandler resultHandler, Type typeOfResult)
        {
            var res = await Task.Run(() =>
            {
                return CallSoapServiceForSpecificResult(actionName, paramValues, extraValue, requestParams, resultHandler, typeOfResult);
            });
            return res;
        }

        /// <summary>
        /// Throws through ThrowDorviVioError unless the handler produced exactly typeOfResult (a
        /// subclass fails the check) with code 0.
        /// </summary>
        protected virtual SoapResult CallSoapServiceForSpecificResult(string actionName, object[] paramValues, object extraValue, ISoapRequestParameters requestParams, SoapResultHandler resultHandler, Type typeOfResult)
        {
            var soapResult = CallSoapService(actionName, paramValues, extraValue, requestParams, resultHandler.HandleResult);
            /* Check call result */
            if (!soapResult.GetType().Equals(typeOfResult) || soapResult.ErrorCode != 0)
            {
                ThrowDorviVioError(actionName, soapResult);
            }

            return soapResult;
        }

        /// <summary>
        /// Same check as the non-generic version, with TResult as the required exact type; returns
        /// the result cast to it.
        /// </summary>
        protected virtual TResult CallSoapServiceForSpecificResult<TResult>(string actionName, object[] paramValues, object extraValue, ISoapRequestParameters requestParams, SoapResultHandler resultHandler) where TResult : class
        {
            var soapResult = CallSoapService(actionName, paramValues, extraValue, requestParams, resultHandler.HandleResult);
            /* Check call result */
            if (!soapResult.GetType().Equals(typeof(TResult)) || soapResult.ErrorCode != 0)
            {
                ThrowDorviVioError(actionName, soapResult);
            }

            return soapResult as TResult;
        }

        #endregion Calling SOAP service with result handler
        #region Login

        /// <summary>
        /// One lock per handler by default; the extraValue parameter lets an override choose a lock
        /// per context.
        /// </summary>
        protected virtual object GetLoginLockObject(object extraValue) => oLoginLock;

        public bool DoLogin()
        {
            return DoLogin(null);
        }

        public bool DoLogin(object extraValue)
        {
            return DoLogin(fLastCredentials, extraValue);
        }

        public bool DoLogin(NetworkCredential credentials, object extraValue)
        {
            this.LogI("Start");

            var weited = false;
            var lockTaken = false;

            var loginLockObject = GetLoginLockObject(extraValue);

            // Tries the lock once a second instead of blocking. A thread that had to wait does not
            // log in itself but reports GetLoginStatus, so threads arriving while one login runs
            // share its outcome.
            while (!lockTaken)
            {
                System.Threading.Monitor.TryEnter(loginLockObject, ref lockTaken);
                if (lockTaken)
                    break;
                this.LogI("Another login in process already, {0} - {1}, waiting...", nameof(extraValue), extraValue ?? "<null>");

                weited = true;
                System.Threading.Thread.Sleep(1000);
            }

            try
            {
                if (weited)
                {
                    this.LogI("Logged in from another thread. Check login status.");
                    return GetLoginStatus(extraValue);
                }

                this.LogI("Authenticating...");
                return DoLoginInternal(credentials, extraValue);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(loginLockObject);
                }

                this.LogI("End");
            }
        }

        #endregion //Login
    }
}
