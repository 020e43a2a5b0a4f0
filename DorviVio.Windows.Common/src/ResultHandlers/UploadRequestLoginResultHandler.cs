/*
 * Reads an upload-request login reply, a string whose leading "code;" prefix sets the login
 * status. Code -1 or -3 means a bad token; code 2, or any prefix not listed, means a bad request
 * id; code 0 must be followed by a GUID, which becomes the token. Every outcome except success is
 * also passed to the shared DorviVio string parser along with the result object.
 */
using System;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class UploadRequestLoginResultHandler : SoapResultHandler
    {
        public override SoapResult HandleResult(object serverResponse)
        {
            // ErrorCode starts at 0, and only the shared parser called below can change it.
            UploadRequestLoginSoapResult result = new UploadRequestLoginSoapResult() { ErrorCode=0 };

            // A non-string reply throws InvalidCastException here, and a null reply throws at the
            // StartsWith call.
            String resp = (String)serverResponse;
            if (resp.StartsWith("-1;") || resp.StartsWith("-3;"))
            {
                result.Result = UploadRequestLoginStatus.InvalidESToken;
            }
            else if (resp.StartsWith("2;"))
            {
                result.Result = UploadRequestLoginStatus.InvalidUploadRequestId;
            }
            else if (resp.StartsWith("0;"))
            {
                Guid token;
                // Substring(2) drops "0;", so the rest of the reply must be exactly one GUID; any
                // trailing field makes the parse fail and the status Unknown.
                if (Guid.TryParse(resp.Substring(2), out token))
                {
                    result.Result = UploadRequestLoginStatus.Success;
                    result.Token = token.ToString();
                }
                else
                {
                    result.Result = UploadRequestLoginStatus.Unknown;
                }
            }
            else
                result.Result = UploadRequestLoginStatus.InvalidUploadRequestId;

            // The successful token path skips the shared parser, so its ErrorCode stays 0.
            if (result.Result != UploadRequestLoginStatus.Success)
                DorviVioSoapHandler.ParseDorviVioSoapResult(resp, result);

            return result;
        }
    }
}
