using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using DorviVio.Desktop.ApiClient.OpenApi.Exception;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    /// <summary>
    /// Request plumbing of the generated client: hooks, JSON settings and the shared send path
    /// that every operation goes through.
    /// </summary>
    public abstract partial class EswsClient
    {
        public abstract Task<global::System.Version> GetVersion();

        protected virtual void PrepareRequest(HttpClient client, HttpRequestMessage request, string url, CancellationToken cancellationToken)
        {
        }

        protected virtual void ProcessResponse(HttpClient client, HttpResponseMessage response, CancellationToken cancellationToken)
        {
        }

        /// <summary>
        /// Models name their members in PascalCase; the service speaks camelCase JSON.
        /// </summary>
        static partial void UpdateJsonSerializerSettings(JsonSerializerSettings settings)
        {
            settings.ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() };
        }

        protected struct ObjectResponseResult<T>
        {
            public ObjectResponseResult(T responseObject, string responseText)
            {
                Object = responseObject;
                Text = responseText;
            }

            public T Object { get; }

            public string Text { get; }
        }

        protected virtual async Task<ObjectResponseResult<T>> ReadObjectResponseAsync<T>(HttpResponseMessage response, IReadOnlyDictionary<string, IEnumerable<string>> headers, CancellationToken cancellationToken)
        {
            if (response == null || response.Content == null)
            {
                return new ObjectResponseResult<T>(default(T), string.Empty);
            }

            var responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            try
            {
                var typedBody = JsonConvert.DeserializeObject<T>(responseText, JsonSerializerSettings);
                return new ObjectResponseResult<T>(typedBody, responseText);
            }
            catch (JsonException exception)
            {
                var message = "Could not deserialize the response body string as " + typeof(T).FullName + ".";
                throw new OpenApiException(message, (int)response.StatusCode, responseText, headers, exception);
            }
        }

        private string ConvertToString(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return "";
            }

            if (value is global::System.Enum)
            {
                var name = global::System.Enum.GetName(value.GetType(), value);
                if (name != null)
                {
                    var field = value.GetType().GetTypeInfo().GetDeclaredField(name);
                    var attribute = field?.GetCustomAttribute<EnumMemberAttribute>();
                    return attribute?.Value ?? name;
                }
            }
            else if (value is bool)
            {
                return global::System.Convert.ToString((bool)value, cultureInfo).ToLowerInvariant();
            }

            var result = global::System.Convert.ToString(value, cultureInfo);
            return result ?? "";
        }

        /// <summary>A path segment escaped as the generated operations do.</summary>
        private string Segment(object value)
        {
            return global::System.Uri.EscapeDataString(ConvertToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A query string of the given parameters; null values are left out and a list repeats
        /// its parameter once per element.
        /// </summary>
        private string Query(params (string Name, object Value)[] parameters)
        {
            var parts = new List<string>();
            foreach (var parameter in parameters)
            {
                var values = parameter.Value is IEnumerable && !(parameter.Value is string)
                    ? ((IEnumerable)parameter.Value).Cast<object>()
                    : new[] { parameter.Value };
                foreach (var value in values.Where(v => v != null))
                {
                    var text = value is global::System.DateTime dateTime
                        ? dateTime.ToString("s", CultureInfo.InvariantCulture)
                        : ConvertToString(value, CultureInfo.InvariantCulture);
                    parts.Add(global::System.Uri.EscapeDataString(parameter.Name) + "=" + global::System.Uri.EscapeDataString(text));
                }
            }
            return parts.Count == 0 ? "" : "?" + string.Join("&", parts);
        }

        private HttpContent Json(object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body, JsonSerializerSettings));
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
            return content;
        }

        protected Task<TResult> SendAsync<TResult>(string method, string path, object body, CancellationToken cancellationToken)
        {
            return SendContentAsync<TResult>(method, path, body == null ? null : Json(body), cancellationToken);
        }

        /// <summary>
        /// Sends one operation: the hooks around the exchange, a 200 answer read as TResult,
        /// anything else thrown as OpenApiException.
        /// </summary>
        protected async Task<TResult> SendContentAsync<TResult>(string method, string path, HttpContent content, CancellationToken cancellationToken)
        {
            var client_ = _httpClient;
            using (var request_ = new HttpRequestMessage())
            {
                request_.Content = content;
                request_.Method = new HttpMethod(method);
                request_.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));

                var url_ = (string.IsNullOrEmpty(_baseUrl) ? "" : _baseUrl) + path;
                request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

                PrepareRequest(client_, request_, url_, cancellationToken);

                using (var response_ = await client_.SendAsync(request_, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    var headers_ = new Dictionary<string, IEnumerable<string>>();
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
                        var objectResponse_ = await ReadObjectResponseAsync<TResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                        if (objectResponse_.Object == null)
                        {
                            throw new OpenApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                        }
                        return objectResponse_.Object;
                    }

                    var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new OpenApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                }
            }
        }

        /// <summary>A file part of a multipart upload, with the other form fields beside it.</summary>
        private HttpContent Multipart(FileParameter file, params (string Name, object Value)[] fields)
        {
            var content = new MultipartFormDataContent();
            foreach (var field in fields.Where(f => f.Value != null))
            {
                var values = field.Value is IEnumerable && !(field.Value is string)
                    ? ((IEnumerable)field.Value).Cast<object>()
                    : new[] { field.Value };
                foreach (var value in values)
                {
                    var text = value is global::System.DateTime dateTime
                        ? dateTime.ToString("s", CultureInfo.InvariantCulture)
                        : ConvertToString(value, CultureInfo.InvariantCulture);
                    content.Add(new StringContent(text), field.Name);
                }
            }
            var fileContent = new StreamContent(file.Data);
            fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
            content.Add(fileContent, "file", file.FileName ?? "file");
            return content;
        }
    }
}
