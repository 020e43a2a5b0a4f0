using System.Collections.Generic;
using DorviVio.Desktop.ApiClient.OpenApi.Client;

namespace DorviVio.Desktop.ApiClient.OpenApi.Exception
{
    /// <summary>
    /// The exception the generated client throws for an unexpected HTTP answer. The result code is
    /// the server's ResultCode when the answer carried an ESResult, otherwise the HTTP status code.
    /// </summary>
    public partial class OpenApiException
    {
        public OpenApiException(string message, int statusCode, string response, IReadOnlyDictionary<string, IEnumerable<string>> headers, System.Exception innerException)
            : base(statusCode, message, innerException)
        {
        }
    }

    /// <summary>The exception with the result object the server sent in its error answer.</summary>
    public class OpenApiException<TResult> : OpenApiException
    {
        public TResult Result { get; private set; }

        public OpenApiException(string message, int statusCode, string response, IReadOnlyDictionary<string, IEnumerable<string>> headers, TResult result, System.Exception innerException)
            : base(message, (result as ESResult)?.ResultCode ?? statusCode, response, headers, innerException)
        {
            Result = result;
        }
    }
}
