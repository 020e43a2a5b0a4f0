/*
 * Turns the raw response of a Share login call into a ShareLoginSoapResult that carries a status,
 * a session token and the server's feature flags. HandleResult accepts three typed login results
 * or a plain string. For a typed result with ResultCode 0 it copies the user's name and capability
 * flags and decrypts the secret token with ClientKey; a non-zero code rebuilds the result with
 * only the error fields. Every path then ends in one shared step: success needs the token text to
 * parse as a non-empty Guid, and failure maps the error code or message to a ShareLoginStatus.
 * GetErrorMessageForResult then supplies a localized message for the chosen status.
 */
using System;
using System.Text.RegularExpressions;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using GalsaRio.Common.Crypt;
using GalsaRio.Log;

namespace DorviVio.Windows.Common.ResultHandlers
{
    /// <summary>
    /// One instance holds the RSA key and the error-cause setting that HandleResult reads while
    /// interpreting a single login response.
    /// </summary>
    public class ShareLoginResultHandler : SoapResultHandler
    {
        /// <summary>
        /// When true, a plain-string response that starts with an integer and a semicolon is read
        /// as a status code plus payload; when false the whole string is taken as the token.
        /// </summary>
        private bool fIndicateCause;
        /// <summary>
        /// Used only to turn a coded, non-zero string response into error fields through
        /// ProcessSoapError.
        /// </summary>
        private ShareSoapHandler fSoapHandler;

        /// <summary>
        /// Key passed to RSAHelper.Decrypt for the base64 SecretToken and OAuthKey fields. Set it
        /// before HandleResult receives a successful typed result that carries them.
        /// </summary>
        public string ClientKey { get; set; }

        public ShareLoginResultHandler(bool indicateCause, ShareSoapHandler soapHandler)
        {
            fIndicateCause = indicateCause;
            fSoapHandler = soapHandler;
        }

        /// <summary>
        /// Dispatches on the runtime type of result and fills res along the way. Each branch leaves
        /// success and tokenStr behind for the shared tail, which sets res.Result and the localized
        /// message.
        /// </summary>
        public override SoapResult HandleResult(object result)
        {
            Logger.LogI("result - {0}", (result != null) ? result.GetType().Name : "<NULL>");
            ShareLoginSoapResult res = new ShareLoginSoapResult();

            // A null response is reported as bad credentials and returns at once, skipping the
            // token check and the localized message lookup below.
            if (result == null)
            {
                res.Result = ShareLoginStatus.InvalidUsernameOrPassword;
                return res;
            }

            // success starts true so a plain string with no code prefix still reaches the token
            // check; each typed branch overwrites it from ResultCode.
            bool success = true;
            string tokenStr = "";

            if (result is EsAD2.LoginResult)
            {
                EsAD2.LoginResult loginResult = (EsAD2.LoginResult)result;
                // Only ResultCode 0 counts as success; any other value goes to the error mapping
                // after the branches.
                success = loginResult.ResultCode == 0;
                if (success)
                {
                    res.UserFullName = loginResult.UserFullname;
                    if (!string.IsNullOrEmpty(loginResult.SecretToken))
                    {
                        // The server sends the secret token RSA-encrypted and base64-encoded. The
                        // decrypted text must be a Guid, or Guid.Parse throws a FormatException.
                        res.SecretToken = Guid.Parse(RSAHelper.Decrypt(ClientKey, Convert.FromBase64String(loginResult.SecretToken)));
                    }

                    // The session token travels in Result as text and is validated as a Guid after
                    // the branches.
                    tokenStr = loginResult.Result;

                    // Only these three capability flags are copied from an EsAD2 result; the other
                    // flags stay as a new ShareLoginSoapResult sets them.
                    res.IsSupportUniversalSearch = loginResult.SupportUniversalSearch;
                    res.IsSupporFavourites = loginResult.SupportFavorites;
                    res.IsSupportWebEdit = loginResult.WebEditingEnabled;
                }
                else
                {
                    // Holds only the server's code, message and details, which the mapping below
                    // turns into a status.
                    res = new ShareLoginSoapResult
                    {
                        ErrorCode = loginResult.ResultCode,
                        ErrorMessage = loginResult.ErrorMessage,
                        ErrorDetails = loginResult.ErrorDetails
                    };
                }
            }
            else if (result is EsShare2.CompleteOAuthLoginResult)
            {
                // Besides the flags of a plain Share login, OAuth completion also supplies
                // ServerKey, the user principal name and an OAuthKey, which is decrypted with
                // ClientKey.
                EsShare2.CompleteOAuthLoginResult loginResult = (EsShare2.CompleteOAuthLoginResult)result;
                success = loginResult.ResultCode == 0;
                if (success)
                {
                    res.UserFullName = loginResult.UserFullname;

                    if (!string.IsNullOrEmpty(loginResult.SecretToken))
                    {
                        res.SecretToken = Guid.Parse(RSAHelper.Decrypt(ClientKey, Convert.FromBase64String(loginResult.SecretToken)));
                    }

                    res.ServerKey = loginResult.ServerKey;
                    tokenStr = loginResult.Result;
                    res.IsSupportUniversalSearch = loginResult.SupportUniversalSearch;
                    res.IsSupporFavourites = loginResult.SupportFavorites;
                    res.IsSupportWebEdit = loginResult.WebEditingEnabled;
                    res.IsSupportTrackChanges = loginResult.SupportTrackChanges;
                    res.IsSupportWorkflows = loginResult.SupportWorkflows;
                    res.IsSupportFRonCommonDrives = loginResult.SupportUploadRequestsOnCommonDrives;
                    res.IsSupportMergeFolders = loginResult.SupportMergeFolders;
                    res.IsSupportCopyFromShared = loginResult.SupportCopyFromShared;
                    res.IsSupportEditShareNumberOfDownloads = loginResult.SupportEditShareNumberOfDownloads;
                    res.IsSupportBackups = loginResult.SupportBackups;
                    res.IsSupportCheckedOutQuickAccess = loginResult.SupportCheckOutQuickAccess;
                    res.UserPrincipalName = loginResult.UserPrincipalName;
                    res.IsSupportFolderSize = loginResult.SupportFolderSize;
                    res.OAuthKey = RSAHelper.Decrypt(ClientKey, Convert.FromBase64String(loginResult.OAuthKey));
                }
                else
                {
                    res = new ShareLoginSoapResult
                    {
                        ErrorCode = loginResult.ResultCode,
                        ErrorMessage = loginResult.ErrorMessage,
                        ErrorDetails = loginResult.ErrorDetails
                    };
                }
            }
            else
            {
                // Any other response is first tried as a Share LoginResult. It has the same flags
                // as the OAuth result but no server key, principal name or OAuth key.
                EsShare2.LoginResult loginResult = result as EsShare2.LoginResult;
                if (loginResult != null)
                {
                    success = loginResult.ResultCode == 0;
                    if (success)
                    {
                        res.UserFullName = loginResult.UserFullname;
                        if (!string.IsNullOrEmpty(loginResult.SecretToken))
                        {
                            res.SecretToken = Guid.Parse(RSAHelper.Decrypt(ClientKey, Convert.FromBase64String(loginResult.SecretToken)));
                        }

                        tokenStr = loginResult.Result;

                        res.IsSupportUniversalSearch = loginResult.SupportUniversalSearch;
                        res.IsSupporFavourites = loginResult.SupportFavorites;
                        res.IsSupportWebEdit = loginResult.WebEditingEnabled;
                        res.IsSupportTrackChanges = loginResult.SupportTrackChanges;
                        res.IsSupportWorkflows = loginResult.SupportWorkflows;
                        res.IsSupportFRonCommonDrives = loginResult.SupportUploadRequestsOnCommonDrives;
                        res.IsSupportMergeFolders = loginResult.SupportMergeFolders;
                        res.IsSupportCopyFromShared = loginResult.SupportCopyFromShared;
                        res.IsSupportEditShareNumberOfDownloads = loginResult.SupportEditShareNumberOfDownloads;
                        res.IsSupportBackups = loginResult.SupportBackups;
                        res.IsSupportCheckedOutQuickAccess = loginResult.SupportCheckOutQuickAccess;
                        res.IsSupportFolderSize = loginResult.SupportFolderSize;
                    }
                    else
                    {
                        res = new ShareLoginSoapResult
                        {
                            ErrorCode = loginResult.ResultCode,
                            ErrorMessage = loginResult.ErrorMessage,
                            ErrorDetails = loginResult.ErrorDetails
                        };
                    }
                }
                else
                {
                    // A response that reaches this point is read as a string holding the token,
                    // which may carry a status-code prefix.
                    tokenStr = (string)result;
                    // With fIndicateCause set, a leading integer and semicolon is treated as a
                    // status code. For example, "0;<guid>" keeps just the guid, while "-101;..."
                    // is handed to ProcessSoapError.
                    if (fIndicateCause && Regex.IsMatch(tokenStr, @"^-?\d+;"))
                    {
                        if (tokenStr.StartsWith("0;"))
                        {
                            tokenStr = tokenStr.Substring("0;".Length);
                        }
                        else
                        {
                            // ProcessSoapError fills the error fields, and success then follows
                            // the ErrorCode it set.
                            res = (ShareLoginSoapResult)fSoapHandler.ProcessSoapError(result, res);
                            success = res.ErrorCode == 0;
                        }
                    }
                }
            }

            // This token check is shared by every successful path. Text that is not a Guid counts
            // as a network error, and Guid.Empty counts as a license failure; for example, an
            // empty tokenStr fails TryParse and gives NetworkError.
            if (success)
            {
                Guid token;
                if (!Guid.TryParse(tokenStr, out token))
                {
                    res.Result = ShareLoginStatus.NetworkError;
                    return res;
                }

                if (token == Guid.Empty)
                {
                    res.Result = ShareLoginStatus.InvalidLicense;
                    return res;
                }

                // Token is assigned only after both checks pass, so a failed result never carries
                // a token.
                res.Token = token;
                res.Result = ShareLoginStatus.Success;
            }
            else
            {
                // Without an error message no status is assigned here. Codes are checked first and
                // message text is the fallback for the credential and lock cases. The message is
                // lowercased so that, for example, "Invalid Username or Password" still matches.
                if (res.ErrorMessage != null)
                {
                    string errorMessageLower = res.ErrorMessage.ToLower();
                    // The combined phrase is tested before "invalid username", because it contains
                    // that text and would otherwise be taken as a username-only failure.
                    if (res.ErrorCode == -101 || errorMessageLower.Contains("invalid username or password"))
                    {
                        res.Result = ShareLoginStatus.InvalidUsernameOrPassword;
                    }
                    else if (res.ErrorCode == -100 || errorMessageLower.Contains("invalid username"))
                    {
                        res.Result = ShareLoginStatus.InvalidUsername;
                    }
                    // This starts a separate if chain, so a password, lock, disable, expiry or
                    // other coded status found here replaces a username status set above. For
                    // example, code -101 with the message "invalid password" ends as
                    // InvalidPassword.
                    if (res.ErrorCode == -104 || errorMessageLower.Contains("invalid password"))
                    {
                        res.Result = ShareLoginStatus.InvalidPassword;
                    }
                    else if (res.ErrorCode == -102 || errorMessageLower.Contains("user account is locked"))
                    {
                        res.Result = ShareLoginStatus.UserLocked;
                    }
                    else if (res.ErrorCode == -106)
                    {
                        res.Result = ShareLoginStatus.UserAccountDisabled;
                    }
                    else if (res.ErrorCode == -103)
                    {
                        res.Result = ShareLoginStatus.UserMustChangePassword;
                    }
                    else if (res.ErrorCode == -107)
                    {
                        res.Result = ShareLoginStatus.UserAccountPasswordExpired;
                    }
                    else if (res.ErrorCode == -108)
                    {
                        res.Result = ShareLoginStatus.UserAccountPasswordExpiresInXDays;
                    }
                    else if (res.ErrorCode == -111)
                    {
                        res.Result = ShareLoginStatus.UserLockWarning;
                    }
                    else if (res.ErrorCode == -115)
                    {
                        res.Result = ShareLoginStatus.UserLoggedInFromAnotherDevice;
                    }
                    else if (res.ErrorCode == -634)
                    {
                        res.Result = ShareLoginStatus.SharedDriveRevoked;
                    }
                }
            }

            // This runs for every status, success included. A non-empty localized text replaces
            // the server's message; statuses with no entry, such as Success or NetworkError, get
            // null and keep the server's text.
            string errorString = GetErrorMessageForResult(res.Result);
            if (!string.IsNullOrEmpty(errorString))
            {
                res.ErrorMessage = errorString;
            }

            // Only whether a token is present is logged, never its value.
            Logger.LogD("Result - {0}, Token - {1}, UserFullName - {2}, IsSuccess - {3}, IsInvalidWsUrl - {4}, ErrorCode - {5}, ErrorMessage - {6}, ErrorDetails - {7}", res.Result, res.Token.HasValue ? "<hidden>" : "<NULL>", res.UserFullName, res.IsSuccess, res.IsInvalidWsUrl, res.ErrorCode, res.ErrorMessage, res.ErrorDetails);
            return res;
        }

        /// <summary>
        /// Maps a status to its localized text. parameter is used only for UserAccountDisabled and
        /// LoginBlocked, and any status not listed here returns null.
        /// </summary>
        public static string GetErrorMessageForResult(ShareLoginStatus loginStatus, object parameter = null)
        {
            string result = null;

            // All three credential failures share one message.
            if (loginStatus == ShareLoginStatus.InvalidUsernameOrPassword ||
                loginStatus == ShareLoginStatus.InvalidUsername ||
                loginStatus == ShareLoginStatus.InvalidPassword)
            {
                result = LocaleStrings.Instance.LoginStatusInvalidPassword;
            }
            else if (loginStatus == ShareLoginStatus.UserLocked)
            {
                result = LocaleStrings.Instance.LoginStatusUserLocked;
            }
            else if (loginStatus == ShareLoginStatus.UserAccountDisabled)
            {
                string parameterStr = parameter != null ? parameter.ToString() : null;
                if (parameterStr == null) parameterStr = "";

                // A non-empty parameter turns the disabled-account case into the
                // device-deactivated template formatted with that parameter; otherwise the generic
                // disabled text is used.
                if (!string.IsNullOrEmpty(parameterStr))
                {
                    result = string.Format(LocaleStrings.Instance.DeactivatedDevice, parameter);
                }
                else
                {
                    result = LocaleStrings.Instance.LoginStatusUserDisabled;
                }
            }
            else if (loginStatus == ShareLoginStatus.UserMustChangePassword)
            {
                result = LocaleStrings.Instance.LoginStatusUserMustChangePassword;
            }
            else if (loginStatus == ShareLoginStatus.UserAccountPasswordExpired)
            {
                result = LocaleStrings.Instance.LoginStatusPasswordExpired;
            }
            else if (loginStatus == ShareLoginStatus.InvalidLicense)
            {
                result = LocaleStrings.Instance.LoginStatusInvalidLicense;
            }
            else if (loginStatus == ShareLoginStatus.LoginBlocked)
            {
                // LoginBlocked always formats its template, putting an empty string in place of a
                // null parameter.
                string failedLoginsTemplate = LocaleStrings.Instance.LoginBlocked;
                string parameterStr = parameter != null ? parameter.ToString() : null;
                if (parameterStr == null) parameterStr = "";
                result = string.Format(failedLoginsTemplate, parameterStr);
            }
            else if (loginStatus == ShareLoginStatus.InvalidWsUrl)
            {
                result = LocaleStrings.Instance.InvalidWSUrl;
            }

            return result;
        }

    }
}
