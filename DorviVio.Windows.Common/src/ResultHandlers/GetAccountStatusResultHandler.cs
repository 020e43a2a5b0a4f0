/*
 * Turns a share-service account status reply into a GetAccountStatusSoapResult whose
 * ShareAccountStatus carries a ShareLoginStatus. A reply of any other type, null included, gets a
 * bare SoapResult with error code -10000 instead. When the server reports code 0 with a payload,
 * each UserAccountStatus value picks its matching login status, and Normal is further split on the
 * account's expiry flag and whether the server sent a message. Otherwise the server code is copied
 * and the status is Unknown.
 */
using System;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class GetAccountStatusResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(Object serverResponse)
        {
            GetAccountStatusSoapResult result = new GetAccountStatusSoapResult();
            EsShare.GetAccountStatusResult sr = serverResponse as EsShare.GetAccountStatusResult;
            if (sr == null)
            {
                // This path returns a base SoapResult rather than the typed result, so a caller
                // that casts to GetAccountStatusSoapResult must allow for that. For a null
                // response the message ends right after the dash.
                return new SoapResult() { ErrorCode=-10000, ErrorMessage = "Invalid reponse - " + (serverResponse == null ? null :  serverResponse.ToString() )};
            }

            // Created before the code check so that LoginStatus is readable on both branches
            // below.
            result.Result = new SoapResults.ShareAccountStatus();
            result.ErrorMessage = sr.ErrorMessage;
            result.ErrorDetails = sr.ErrorDetails;
            // Only a zero code with a payload is mapped; a nonzero code, or code 0 with a null
            // payload, goes to the else branch.
            if (sr.ResultCode == 0 && sr.Result != null)
            {
                if (sr.Result.Status == EsShare.UserAccountStatus.InvalidPassword)
                {
                    result.Result.LoginStatus = ShareLoginStatus.InvalidUsernameOrPassword;
                }
                else if (sr.Result.Status == EsShare.UserAccountStatus.Disabled)
                {
                    result.Result.LoginStatus = ShareLoginStatus.UserAccountDisabled;
                }
                else if (sr.Result.Status == EsShare.UserAccountStatus.Locked)
                {
                    result.Result.LoginStatus = ShareLoginStatus.UserLocked;
                }
                else if (sr.Result.Status == EsShare.UserAccountStatus.MustChangePassword)
                {
                    result.Result.LoginStatus = ShareLoginStatus.UserMustChangePassword;
                }
                else if (sr.Result.Status == EsShare.UserAccountStatus.PasswordExpired)
                {
                    result.Result.LoginStatus = ShareLoginStatus.UserAccountPasswordExpired;
                }
                else if (sr.Result.Status == EsShare.UserAccountStatus.Normal)
                {
                    // For a Normal account, a non-empty server message counts as an expiry warning
                    // unless the account never expires. For example, IsNoPasswordExpiration false
                    // with a message gives UserAccountPasswordExpiresInXDays, sets
                    // IsExpireEnabled, and copies the message into the status.
                    if (sr.Result.IsNoPasswordExpiration || String.IsNullOrEmpty(sr.ErrorMessage))
                    {
                        result.Result.LoginStatus = ShareLoginStatus.Success;
                    }
                    else
                    {
                        result.Result.LoginStatus = ShareLoginStatus.UserAccountPasswordExpiresInXDays;
                        result.Result.IsExpireEnabled = true;
                        // PasswordExpiration is narrowed to int with an explicit cast to fill
                        // ExpireDays.
                        result.Result.ExpireDays = (int) sr.Result.PasswordExpiration;
                        result.Result.ErrorMessage = sr.ErrorMessage;
                    }
                }

                result.ErrorCode = result.Result.LoginStatus == ShareLoginStatus.Unknown ? sr.ResultCode : 0;
            }
            else
            {
                result.ErrorCode = sr.ResultCode;
                result.Result.LoginStatus = ShareLoginStatus.Unknown;
            }

            return result;
        }
    }
}
