/*
 * Wraps EswsClient for two jobs: sending item paths in drive, thumbnail and version URLs with real
 * slashes, and turning non-200 replies into OpenApiException<ESResult>. The constructor sets
 * BaseUrl from the HttpClient's base address. PrepareRequest uses BaseUrl to split each URL before
 * matching it. GetVersion converts VersionAsync's reply into a System.Version.
 */
using DorviVio.Desktop.ApiClient.OpenApi.Exception;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{

    public class ApiClient : EswsClient
    {

        private ILogger<ApiClient> _logger;
        private HttpClient _httpClient;
        /// <summary>
        /// Two-minute timeout shared by all instances. The constructor writes it onto the injected
        /// HttpClient, so every other user of that same HttpClient gets it too.
        /// </summary>
        private static TimeSpan sTimeout = TimeSpan.FromMinutes(2);

        public ApiClient(HttpClient httpClient, ILogger<ApiClient> logger) : base(httpClient)
        {
            // With no BaseAddress, BaseUrl is empty and PrepareRequest treats the whole absolute
            // URL as the relative part. Every pattern starts with ^/, so none matches and the
            // request is left as it was.
            BaseUrl = httpClient.BaseAddress?.AbsoluteUri ?? "";
            _httpClient = httpClient;
            _logger = logger;
            _httpClient.Timeout = sTimeout;
        }

        protected override void PrepareRequest(HttpClient client, HttpRequestMessage request, string url,
            CancellationToken cancellationToken)
        {
            // The last capture group of each pattern is the item path after the drive or version
            // id. The path is escaped while the URL is built; only its slashes are unescaped again
            // here, so the server gets the path's folders and the rest stays escaped.
            var patterns = new[] { @"^/drive/([0-9a-z]{8}(-[0-9a-f]{4}){3}-[0-9a-z]{12})/items/(list|info|validate|folder|delete|upload|download|policy|tags|partial/upload|partial/finish|partial/list|partial/delete|checkout)/(.*)$",
                                   @"^/drive/([0-9a-z]{8}(-[0-9a-f]{4}){3}-[0-9a-z]{12})/thumbnails(/status)?/(.*)$",
                                   @"^/versions/([0-9a-z]{8}(-[0-9a-f]{4}){3}-[0-9a-z]{12})/list/(.*)$" };
            var relativeUrl = url.Substring(BaseUrl.TrimEnd('/').Length);

            foreach (var pattern in patterns)
            {
                var match = Regex.Match(relativeUrl, pattern, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    // The last group is the trailing (.*), and its Index counts within
                    // relativeUrl, so the prefix before it is kept as it is. In the example,
                    // "a%2Fb" becomes "a/b". Replace matches only upper-case %2F.
                    var group = match.Groups[match.Groups.Count - 1];
                    var value = group.Value.Replace("%2F", "/");
                    var decodedUrl = BaseUrl.TrimEnd('/') + relativeUrl.Substring(0, group.Index) + value;
                    request.RequestUri = new Uri(decodedUrl);
                    // Only the first matching pattern rewrites the URI. With no match, RequestUri
                    // stays unchanged.
                    break;
                }
            }

            // Runs after the rewrite, so the base step sees the new RequestUri.
            base.PrepareRequest(client, request, url, cancellationToken);
        }

        protected override void ProcessResponse(HttpClient client, HttpResponseMessage response, CancellationToken cancellationToken)
        {

            // Only 200 goes straight to the base handling. Every other code, including other 2xx
            // codes, takes the default branch.
            switch ((int)response.StatusCode)
            {
                case 200:

                    base.ProcessResponse(client, response, cancellationToken);
                    break;

                default:

                    // Only response.Headers are copied, not content headers.
                    var headers = new Dictionary<string, IEnumerable<string>>();
                    response.Headers.ToList().ForEach(h =>
                    {
                        headers.Add(h.Key, h.Value);
                    });

                    // Blocks the calling thread until the body is read, because this override is
                    // synchronous.
                    var result = Task.Run(async () =>
                    {
                        return await ReadObjectResponseAsync<ESResult>(response, headers, cancellationToken).ConfigureAwait(false);
                    }).GetAwaiter().GetResult();

                    if (result.Object != null)
                    {
                        var esResult = result.Object;

                        _logger.LogDebug("ESResult - {0}", esResult.EsOptionsPropertiesToString());

                        throw new OpenApiException<ESResult>(esResult.ErrorMessage, (int)response.StatusCode, response.ReasonPhrase, headers, esResult, null);
                    }
                    else if ((int)response.StatusCode == 401)
                    {
                        // A 401 with no readable ESResult still throws, with a made-up result code
                        // of -1.
                        var esResult = new ESResult()
                        {
                            ResultCode = -1,
                            ErrorMessage = "Invalid token."
                        };

                        throw new OpenApiException<ESResult>(esResult.ErrorMessage, (int)response.StatusCode, response.ReasonPhrase, headers, esResult, null);
                    }

                    // Reached only for codes other than 200 and 401 whose body gave no ESResult.
                    base.ProcessResponse(client, response, cancellationToken);
                    break;
            }
        }

        public override async Task<Version> GetVersion()
        {
            Version version = new Version();

            var result = await VersionAsync();
            // Returns 0.0 from new Version() unless the call reports ResultCode 0 and a non-empty
            // Version string.
            if (result.ResultCode == 0 && !string.IsNullOrEmpty(result.Version))
            {
                System.Version.TryParse(result.Version, out version);
            }
            return version;
        }
    }
}
