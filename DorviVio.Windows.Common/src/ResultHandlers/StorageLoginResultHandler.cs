/*
 * Interprets the response of a storage login call, stores a valid session token in the StorageInfo
 * given at construction, and reports a StorageLoginStatus. Two typed results are read through
 * ResultCode, ErrorMessage and ErrorDetails, and they succeed only when Result parses as a
 * non-empty Guid. A plain string is judged by its code prefix and its message text instead.
 * fStorageInfo.Token is written only on success, so the caller can read the new token from the
 * same StorageInfo it passed in.
 */
using System;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.EsAD2;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class StorageLoginResultHandler : SoapResultHandler
    {
        /// <summary>
        /// Shared with the caller; HandleResult writes the new token into it.
        /// </summary>
        private StorageInfo fStorageInfo;

        public StorageLoginResultHandler(StorageInfo storageInfo)
        {
            fStorageInfo = storageInfo;
        }

        public override SoapResult HandleResult(object serverResponse)
        {
            // ErrorCode starts at 0 so the plain-string paths, which never set it except on null
            // input, report no error code.
            StorageLoginSoapResult res = new StorageLoginSoapResult { ErrorCode = 0 };
            // Stays null unless a Guid parses. The string path uses it to decide whether to
            // inspect the message text.
            Guid? tokenGuid = null;

            if (serverResponse is EsStorage.LoginStorageResult)
            {
                EsStorage.LoginStorageResult loginResult = serverResponse as EsStorage.LoginStorageResult;
                res.ErrorCode = loginResult.ResultCode;
                res.ErrorMessage = loginResult.ErrorMessage;
                res.ErrorDetails = loginResult.ErrorDetails;

                // Code 0 is a success only when Result holds a non-empty Guid; Guid.Empty gives
                // Unknown.
                if (res.ErrorCode == 0)
                {
                    Guid tokenGuidTmp;
                    if (Guid.TryParse(loginResult.Result, out tokenGuidTmp))
                    {
                        tokenGuid = tokenGuidTmp;
                        if (tokenGuid == null || tokenGuid == Guid.Empty)
                        {
                            res.Result = StorageLoginStatus.Unknown;
                        }
                        else
                        {
                            fStorageInfo.Token = tokenGuid;
                            res.Result = StorageLoginStatus.Success;
                        }
                    }
                }
                else if (res.ErrorCode == -1)
                {
                    res.ErrorMessage = LocaleStrings.Instance.LoginStatusNoPermissions;
                }
                else if (res.ErrorCode == -634)
                {
                    res.Result = StorageLoginStatus.NoPermissions;
                    res.ErrorMessage = LocaleStrings.Instance.LoginStatusNoPermissions;
                }
            }
            else if (serverResponse is LoginStorageResult)
            {
                // This result follows the same token rules but has no special handling for
                // non-zero codes, which keep only the server's error fields.
                LoginStorageResult loginResult = serverResponse as LoginStorageResult;
                res.ErrorCode = loginResult.ResultCode;
                res.ErrorMessage = loginResult.ErrorMessage;
                res.ErrorDetails = loginResult.ErrorDetails;

                if (res.ErrorCode == 0)
                {
                    Guid tokenGuidTmp;
                    if (Guid.TryParse(loginResult.Result, out tokenGuidTmp))
                    {
                        tokenGuid = tokenGuidTmp;
                        if (tokenGuid == null || tokenGuid == Guid.Empty)
                        {
                            res.Result = StorageLoginStatus.Unknown;
                        }
                        else
                        {
                            fStorageInfo.Token = tokenGuid;
                            res.Result = StorageLoginStatus.Success;
                        }
                    }
                }
            }
            else
            {
                // Any other response is read as a string of the form "<code>;<payload>".
                string resString = (string)serverResponse;
                if (resString == null)
                {
                    // A null string means the call itself failed. It is reported with
                    // SoapHandler's call-error code and returned before any message parsing.
                    res.ErrorCode = SoapHandler.EXCEPTION_CODE_CALL_SOAP_ERROR;
                    res.Result = StorageLoginStatus.Unknown;
                    return res;
                }
                // Codes -1 and -3 mark the ES token as invalid. For example, "0;<guid>" instead
                // sets Success and stores the token.
                if (resString.StartsWith("-1;") || resString.StartsWith("-3;"))
                {
                    res.Result = StorageLoginStatus.InvalidESToken;
                }
                else if (resString.StartsWith("0;"))
                {
                    Guid tokenGuidTmp;
                    if (Guid.TryParse(resString.Substring("0;".Length), out tokenGuidTmp))
                    {
                        tokenGuid = tokenGuidTmp;
                        if (tokenGuid == null || tokenGuid == Guid.Empty)
                        {
                            res.Result = StorageLoginStatus.Unknown;
                        }
                        else
                        {
                            fStorageInfo.Token = tokenGuid;
                            res.Result = StorageLoginStatus.Success;
                        }
                    }
                }

                // When no Guid was obtained, the message text decides the status. "access denied"
                // gives NoPermissions, the known credential phrases give
                // InvalidUsernameOrPassword, and anything else gives Unknown unless InvalidESToken
                // was already set.
                if (tokenGuid == null)
                {
                    if (resString.ToLower().Contains("access denied"))
                    {
                        res.Result = StorageLoginStatus.NoPermissions;
                    }
                    else if (resString.ToLower().Contains("invalid password") ||
                        resString.ToLower().Contains("invalid username or password") ||
                        resString.ToLower().Contains("the user name or password is incorrect"))
                    {
                        res.Result = StorageLoginStatus.InvalidUsernameOrPassword;
                    }
                    else if (res.Result != StorageLoginStatus.InvalidESToken)
                    {
                        res.Result = StorageLoginStatus.Unknown;
                    }
                }

                if (res.Result != StorageLoginStatus.Success)
                {
                    // Every string reply that is not a success, including "0;" followed by an
                    // empty Guid, is also parsed for error fields by ParseDorviVioSoapResult.
                    DorviVioSoapHandler.ParseDorviVioSoapResult(resString, res);
                }
            }

            return res;
        }
    }
}
