using DorviVio.Desktop.ApiClient.OpenApi.Client;
using System;

namespace DorviVio.Desktop.ApiClient.OpenApi.Exception
{

    /// <summary>Open API exception.</summary>
    public partial class OpenApiException : ApiException
    {
        /// <summary>Initializes a new instance of the <see cref="OpenApiException" /> class.</summary>
        /// <param name="message">The message.</param>
        /// <param name="esResult">The result.</param>
        public OpenApiException(string message, ESResult esResult) : base(esResult.ResultCode, message, new OpenApiException(esResult))
        {
        }

        /// <summary>Initializes a new instance of the <see cref="OpenApiException" /> class.</summary>
        /// <param name="esResult">The result.</param>
        public OpenApiException(ESResult esResult) : base(esResult.ResultCode, esResult.HtmlErrorMessage ?? esResult.ErrorMessage)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="OpenApiException" /> class.</summary>
        /// <param name="esResult">The result.</param>
        /// <param name="innerException">The inner exception.</param>
        public OpenApiException(ESResult esResult, System.Exception innerException) : base(esResult.ResultCode, esResult.HtmlErrorMessage ?? esResult.ErrorMessage, innerException)
        {
        }
    }
}
