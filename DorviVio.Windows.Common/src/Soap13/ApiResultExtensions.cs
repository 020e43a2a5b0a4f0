using System;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.Soap13
{
    /// <summary>
    /// Typed forms of <see cref="ApiExtensions.GetSoapResult{T1}"/>: the handler maps the REST
    /// result to the payload, and the shared error fields are copied as there.
    /// </summary>
    public static class ApiResultExtensions
    {
        public static SoapResult<TResult> GetSoapResult<TResult, TEsResult>(this TEsResult esResult, Func<TEsResult, TResult> resultHandler)
            where TResult : class
            where TEsResult : ESResult
        {
            return esResult.GetSoapResult<SoapResult<TResult>>(result => result.Result = resultHandler(esResult));
        }

        public static YesNoSoapResult GetSoapResult(this YesNoResult esResult, Action<YesNoSoapResult> resultHandler)
        {
            return esResult.GetSoapResult<YesNoSoapResult>(resultHandler);
        }
    }
}
