using System.Collections.Generic;
using DorviVio.Desktop.ApiClient.Model.Auth;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    /// <summary>
    /// Base of every answer: ResultCode 0 is success, negative codes name the server's error.
    /// </summary>
    public class ESResult
    {
        public int ResultCode { get; set; }

        public string ErrorMessage { get; set; }

        public string HtmlErrorMessage { get; set; }

        public IEnumerable<string> Details { get; set; }

        public global::System.Guid? BackgroundOperationId { get; set; }

        public IEnumerable<int> EventIds { get; set; }
    }

    public class YesNoResult : ESResult
    {
        public bool Result { get; set; }
    }

    public class GetApplicationVersionResult : ESResult
    {
        public string Version { get; set; }
    }

    public enum KeyType
    {
        PEM = 0,
        XML = 1,
    }

    public class GetSecureSessionResult : ESResult
    {
        public string Token { get; set; }

        public string Key { get; set; }
    }

    public class LoginRequestSecure
    {
        public string SessionToken { get; set; }

        public string Key { get; set; }

        public string Credentials { get; set; }

        public bool LogoutFromAllDevices { get; set; }
    }

    public class DeviceInfo
    {
        public string DeviceID { get; set; }

        public string DeviceType { get; set; }

        public string DeviceSystem { get; set; }

        public string DeviceName { get; set; }

        public string AppVersion { get; set; }
    }

    public class LoginOptions
    {
    }

    public class SecureLoginResult : ESResult
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public string SecretToken { get; set; }

        public string UserFullname { get; set; }

        public string UserPrincipalName { get; set; }
    }

    public class RefreshTokenSecureResult : ESResult
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public string SecretToken { get; set; }
    }

    public class CreateResetPasswordSessionRequest
    {
    }

    public class GetSecureResetPasswordSessionResult : ESResult
    {
    }

    public class ResetPasswordRequest
    {
    }

    public class ChangePasswordRequest
    {
    }

    public class OAuthProviderModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Logo { get; set; }
    }

    public class GetOAuthConfigResult : ESResult
    {
        public IEnumerable<OAuthProviderModel> Result { get; set; }
    }

    public class UserProfileModel : ESResult
    {
        public string FullName { get; set; }

        public string AccountName { get; set; }

        public ProfileAccountType AccountType { get; set; }

        public string CompanyName { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public ProfileAccountStatus Status { get; set; }

        public long PasswordExpirationDays { get; set; }

        public bool IsPasswordExpirationEnabled { get; set; }

        public bool IsChangePasswordEnabled { get; set; }
    }
}
