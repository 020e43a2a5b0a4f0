/*
 * Converts auth and user API results into the app's LoginModel and ProfileModel by copying
 * properties. No method checks its argument for null, so calling one on a null result throws
 * NullReferenceException when the first property is read.
 */
using DorviVio.Desktop.ApiClient.Model.Auth;
using DorviVio.Desktop.ApiClient.OpenApi.Client;

namespace DorviVio.Desktop.ApiClient.OpenApi.Extension
{
    public static class AuthApiClientExtension
    {
        public static LoginModel ToLoginModel(this SecureLoginResult loginResult)
        {
            var loginModel = new LoginModel()
            {
                AccessToken = loginResult.AccessToken,
                RefreshToken = loginResult.RefreshToken,
                SecretToken = loginResult.SecretToken,
                UserFullname = loginResult.UserFullname,
                UserPrincipalName = loginResult.UserPrincipalName,
            };

            return loginModel;
        }


        /// <summary>
        /// A refresh result carries only the three tokens, so UserFullname and UserPrincipalName
        /// stay at their default values, and a caller that swaps a stored login model for this one
        /// loses them.
        /// </summary>
        public static LoginModel ToLoginModel(this RefreshTokenSecureResult refreshResult)
        {
            var loginModel = new LoginModel()
            {
                AccessToken = refreshResult.AccessToken,
                RefreshToken = refreshResult.RefreshToken,
                SecretToken = refreshResult.SecretToken
            };

            return loginModel;
        }

        /// <summary>
        /// Only the source's Status changes name, becoming AccountStatus; every other property is
        /// copied to a property of the same name.
        /// </summary>
        public static ProfileModel ToProfileModel(this UserProfileModel profile)
        {
            var profileModel = new ProfileModel
            {
                FullName = profile.FullName,
                Email = profile.Email,
                Mobile = profile.Mobile,
                AccountName = profile.AccountName,
                CompanyName = profile.CompanyName,
                AccountType = profile.AccountType,
                AccountStatus = profile.Status,
                IsChangePasswordEnabled = profile.IsChangePasswordEnabled,
                IsPasswordExpirationEnabled = profile.IsPasswordExpirationEnabled,
                PasswordExpirationDays = profile.PasswordExpirationDays,
            };

            return profileModel;
        }
    }
}
