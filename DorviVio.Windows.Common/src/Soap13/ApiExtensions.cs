/*
 * Builds a new SoapResult from an API result's error code, message, newline-joined details and
 * background operation ID, then lets the caller fill in the rest.
 */
using System;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.Soap13
{
    public static class ApiExtensions
    {
        public static T1 GetSoapResult<T1>(this ESResult esResult, Action<T1> resultHandler) where T1 : SoapResult, new()
        {
            T1 result = new T1
            {
                ErrorCode = esResult.ResultCode,
                ErrorMessage = esResult.ErrorMessage,
                ErrorDetails = esResult.Details != null ? String.Join("\n", esResult.Details) : null,
                OperationId = esResult.BackgroundOperationId
            };

            // The handler is optional, and it runs after the error fields are set, so it can read
            // them.
            resultHandler?.Invoke(result);

            return result;
        }
    }
}
