using DorviVio.Desktop.ApiClient.OpenApi.Exception;
namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class EswsClient : global::DorviVio.Desktop.ApiClient.Interface.IApiClient
    {
        private string _baseUrl;
    
        private global::System.Net.Http.HttpClient _httpClient;
        private global::Newtonsoft.Json.JsonSerializerSettings _instanceSettings;

        public EswsClient(global::System.Net.Http.HttpClient httpClient)
        {
            BaseUrl = "/v13/esws";
            _httpClient = httpClient;
        }

        private static global::System.Lazy<global::Newtonsoft.Json.JsonSerializerSettings> _settings = new global::System.Lazy<global::Newtonsoft.Json.JsonSerializerSettings>(CreateSerializerSettings);

        private static global::Newtonsoft.Json.JsonSerializerSettings CreateSerializerSettings()
        {
            var settings = new global::Newtonsoft.Json.JsonSerializerSettings();
            UpdateJsonSerializerSettings(settings);
            return settings;
        }

        public string BaseUrl
        {
            get 
            {
                return _baseUrl;
            }
            set 
            {
                _baseUrl = value;

                if (!string.IsNullOrEmpty(_baseUrl) && !_baseUrl.EndsWith("/"))
                {
                    _baseUrl += "/";
                }
            }
        }

        protected global::Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings 
        { 
            get 
            {

                return _instanceSettings ?? _settings.Value;
            } 
        }

        static partial void UpdateJsonSerializerSettings(global::Newtonsoft.Json.JsonSerializerSettings settings);

    }

}

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    using System = global::System;

    public partial class EswsClient
    {

        /// <summary>
        /// Forget Password request, sends email to user
        /// </summary>
        /// <returns>Reset Password Link successfully sent</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual global::System.Threading.Tasks.Task<YesNoResult> UserAccessForgetPostAsync(SendResetPasswordLinkRequest body)
        {
            return UserAccessForgetPostAsync(body, global::System.Threading.CancellationToken.None);
        }
    
        /// <summary>
        /// Forget Password request, sends email to user
        /// </summary>
        /// <returns>Reset Password Link successfully sent</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual YesNoResult UserAccessForgetPost(SendResetPasswordLinkRequest body)
        {
            return global::System.Threading.Tasks.Task.Run(async () => await UserAccessForgetPostAsync(body)).GetAwaiter().GetResult();
        }

        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <summary>
        /// Forget Password request, sends email to user
        /// </summary>
        /// <returns>Reset Password Link successfully sent</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual async global::System.Threading.Tasks.Task<YesNoResult> UserAccessForgetPostAsync(SendResetPasswordLinkRequest body, global::System.Threading.CancellationToken cancellationToken)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    var content_ = new global::System.Net.Http.StringContent(global::Newtonsoft.Json.JsonConvert.SerializeObject(body, JsonSerializerSettings));
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    if (!string.IsNullOrEmpty(_baseUrl)) urlBuilder_.Append(_baseUrl);
                    // Operation Path: "user/access/forget"
                    urlBuilder_.Append("user/access/forget");

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url_, cancellationToken);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }
                    
                        ProcessResponse(client_, response_, cancellationToken);

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<YesNoResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new OpenApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new OpenApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        public virtual global::System.Threading.Tasks.Task<GetSecureResetPasswordSessionResult> UserAccessForgetPostAsync(string token, CreateResetPasswordSessionRequest body)
        {
            return UserAccessForgetPostAsync(token, body, global::System.Threading.CancellationToken.None);
        }
    
        public virtual GetSecureResetPasswordSessionResult UserAccessForgetPost(string token, CreateResetPasswordSessionRequest body)
        {
            return global::System.Threading.Tasks.Task.Run(async () => await UserAccessForgetPostAsync(token, body)).GetAwaiter().GetResult();
        }

        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        public virtual async global::System.Threading.Tasks.Task<GetSecureResetPasswordSessionResult> UserAccessForgetPostAsync(string token, CreateResetPasswordSessionRequest body, global::System.Threading.CancellationToken cancellationToken)
        {
            if (token == null)
                throw new System.ArgumentNullException("token");
            
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    var content_ = new global::System.Net.Http.StringContent(global::Newtonsoft.Json.JsonConvert.SerializeObject(body, JsonSerializerSettings));
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    if (!string.IsNullOrEmpty(_baseUrl)) urlBuilder_.Append(_baseUrl);
                    // Operation Path: "user/access/forget/{token}"
                    urlBuilder_.Append("user/access/forget/");
                    urlBuilder_.Append(global::System.Uri.EscapeDataString(ConvertToString(token, global::System.Globalization.CultureInfo.InvariantCulture)));

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url_, cancellationToken);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }
                    
                        ProcessResponse(client_, response_, cancellationToken);

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<GetSecureResetPasswordSessionResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new OpenApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new OpenApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Reset a users password
        /// </summary>
        /// <returns>Password successfully reset</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual global::System.Threading.Tasks.Task<YesNoResult> UserAccessResetAsync(ResetPasswordRequest body)
        {
            return UserAccessResetAsync(body, global::System.Threading.CancellationToken.None);
        }
    
        /// <summary>
        /// Reset a users password
        /// </summary>
        /// <returns>Password successfully reset</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual YesNoResult UserAccessReset(ResetPasswordRequest body)
        {
            return global::System.Threading.Tasks.Task.Run(async () => await UserAccessResetAsync(body)).GetAwaiter().GetResult();
        }

        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <summary>
        /// Reset a users password
        /// </summary>
        /// <returns>Password successfully reset</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual async global::System.Threading.Tasks.Task<YesNoResult> UserAccessResetAsync(ResetPasswordRequest body, global::System.Threading.CancellationToken cancellationToken)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    var content_ = new global::System.Net.Http.StringContent(global::Newtonsoft.Json.JsonConvert.SerializeObject(body, JsonSerializerSettings));
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    if (!string.IsNullOrEmpty(_baseUrl)) urlBuilder_.Append(_baseUrl);
                    // Operation Path: "user/access/reset"
                    urlBuilder_.Append("user/access/reset");

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url_, cancellationToken);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }
                    
                        ProcessResponse(client_, response_, cancellationToken);

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<YesNoResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new OpenApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new OpenApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Change a users password if you know the old password
        /// </summary>
        /// <returns>Success</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual global::System.Threading.Tasks.Task<YesNoResult> UserAccessChangeAsync(ChangePasswordRequest body)
        {
            return UserAccessChangeAsync(body, global::System.Threading.CancellationToken.None);
        }
    
        /// <summary>
        /// Change a users password if you know the old password
        /// </summary>
        /// <returns>Success</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual YesNoResult UserAccessChange(ChangePasswordRequest body)
        {
            return global::System.Threading.Tasks.Task.Run(async () => await UserAccessChangeAsync(body)).GetAwaiter().GetResult();
        }

        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <summary>
        /// Change a users password if you know the old password
        /// </summary>
        /// <returns>Success</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual async global::System.Threading.Tasks.Task<YesNoResult> UserAccessChangeAsync(ChangePasswordRequest body, global::System.Threading.CancellationToken cancellationToken)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    var content_ = new global::System.Net.Http.StringContent(global::Newtonsoft.Json.JsonConvert.SerializeObject(body, JsonSerializerSettings));
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    if (!string.IsNullOrEmpty(_baseUrl)) urlBuilder_.Append(_baseUrl);
                    // Operation Path: "user/access/change"
                    urlBuilder_.Append("user/access/change");

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url_, cancellationToken);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }
                    
                        ProcessResponse(client_, response_, cancellationToken);

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<YesNoResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new OpenApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new OpenApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Return the version of the service and the minimum client version
        /// </summary>
        /// <returns>GetApplicationVersionResult, It provides the minimum version of, the latest version of and current installed (build version) of the application</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual global::System.Threading.Tasks.Task<GetApplicationVersionResult> VersionAsync()
        {
            return VersionAsync(global::System.Threading.CancellationToken.None);
        }
    
        /// <summary>
        /// Return the version of the service and the minimum client version
        /// </summary>
        /// <returns>GetApplicationVersionResult, It provides the minimum version of, the latest version of and current installed (build version) of the application</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual GetApplicationVersionResult Version()
        {
            return global::System.Threading.Tasks.Task.Run(async () => await VersionAsync()).GetAwaiter().GetResult();
        }

        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <summary>
        /// Return the version of the service and the minimum client version
        /// </summary>
        /// <returns>GetApplicationVersionResult, It provides the minimum version of, the latest version of and current installed (build version) of the application</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual async global::System.Threading.Tasks.Task<GetApplicationVersionResult> VersionAsync(global::System.Threading.CancellationToken cancellationToken)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    if (!string.IsNullOrEmpty(_baseUrl)) urlBuilder_.Append(_baseUrl);
                    // Operation Path: "version"
                    urlBuilder_.Append("version");

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url_, cancellationToken);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }
                    
                        ProcessResponse(client_, response_, cancellationToken);

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<GetApplicationVersionResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new OpenApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new OpenApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Create secure login session
        /// </summary>
        /// <returns>CreateLoginSessionResult, security key after user has been validated</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual global::System.Threading.Tasks.Task<GetSecureSessionResult> UserLoginSecureGetAsync(KeyType? keyType, string deviceID, string deviceType)
        {
            return UserLoginSecureGetAsync(keyType, deviceID, deviceType, global::System.Threading.CancellationToken.None);
        }
    
        /// <summary>
        /// Create secure login session
        /// </summary>
        /// <returns>CreateLoginSessionResult, security key after user has been validated</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual GetSecureSessionResult UserLoginSecureGet(KeyType? keyType, string deviceID, string deviceType)
        {
            return global::System.Threading.Tasks.Task.Run(async () => await UserLoginSecureGetAsync(keyType, deviceID, deviceType)).GetAwaiter().GetResult();
        }

        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <summary>
        /// Create secure login session
        /// </summary>
        /// <returns>CreateLoginSessionResult, security key after user has been validated</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual async global::System.Threading.Tasks.Task<GetSecureSessionResult> UserLoginSecureGetAsync(KeyType? keyType, string deviceID, string deviceType, global::System.Threading.CancellationToken cancellationToken)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    if (!string.IsNullOrEmpty(_baseUrl)) urlBuilder_.Append(_baseUrl);
                    // Operation Path: "user/login/secure"
                    urlBuilder_.Append("user/login/secure");
                    urlBuilder_.Append('?');
                    if (keyType != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("keyType")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(keyType, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (deviceID != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("deviceID")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(deviceID, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    if (deviceType != null)
                    {
                        urlBuilder_.Append(global::System.Uri.EscapeDataString("deviceType")).Append('=').Append(global::System.Uri.EscapeDataString(ConvertToString(deviceType, global::System.Globalization.CultureInfo.InvariantCulture))).Append('&');
                    }
                    urlBuilder_.Length--;

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url_, cancellationToken);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }
                    
                        ProcessResponse(client_, response_, cancellationToken);

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<GetSecureSessionResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new OpenApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new OpenApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// secure login a user and return a full login result
        /// </summary>
        /// <returns>SecureLoginResult, full login result</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual global::System.Threading.Tasks.Task<SecureLoginResult> UserLoginSecurePostAsync(SecureLoginRequest body)
        {
            return UserLoginSecurePostAsync(body, global::System.Threading.CancellationToken.None);
        }
    
        /// <summary>
        /// secure login a user and return a full login result
        /// </summary>
        /// <returns>SecureLoginResult, full login result</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual SecureLoginResult UserLoginSecurePost(SecureLoginRequest body)
        {
            return global::System.Threading.Tasks.Task.Run(async () => await UserLoginSecurePostAsync(body)).GetAwaiter().GetResult();
        }

        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <summary>
        /// secure login a user and return a full login result
        /// </summary>
        /// <returns>SecureLoginResult, full login result</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual async global::System.Threading.Tasks.Task<SecureLoginResult> UserLoginSecurePostAsync(SecureLoginRequest body, global::System.Threading.CancellationToken cancellationToken)
        {
            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    var content_ = new global::System.Net.Http.StringContent(global::Newtonsoft.Json.JsonConvert.SerializeObject(body, JsonSerializerSettings));
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                    
                    var urlBuilder_ = new global::System.Text.StringBuilder();
                    if (!string.IsNullOrEmpty(_baseUrl)) urlBuilder_.Append(_baseUrl);
                    // Operation Path: "user/login/secure"
                    urlBuilder_.Append("user/login/secure");

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url_, cancellationToken);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IEnumerable<string>>();
                        foreach (var item_ in response_.Headers)
                            headers_[item_.Key] = item_.Value;
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }
                    
                        ProcessResponse(client_, response_, cancellationToken);

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<SecureLoginResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new OpenApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new OpenApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }
        
        /// <summary>
        /// Refresh a users session token
        /// </summary>
        /// <returns>RefreshTokenResult, new token</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual global::System.Threading.Tasks.Task<RefreshTokenSecureResult> UserLoginRefreshAsync()
        {
            return UserLoginRefreshAsync(global::System.Threading.CancellationToken.None);
        }
    
        /// <summary>
        /// Refresh a users session token
        /// </summary>
        /// <returns>RefreshTokenResult, new token</returns>
        /// <returns>A server side error occurred.</returns>
        public virtual RefreshTokenSecureResult UserLoginRefresh()
        {
            return global::System.Threading.Tasks.Task.Run(async () => await UserLoginRefreshAsync()).GetAwaiter().GetResult();
        }
    }
}
