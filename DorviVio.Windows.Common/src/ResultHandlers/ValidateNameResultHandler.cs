/*
 * Converts a name-validation response into a ValidateNameSoapResult. It reads either a typed
 * EsMobile result or a semicolon-separated string, depending on the IsResultString flag set at
 * construction.
 */
using System;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Data;
using System.Web.Services.Protocols;
using EsMobile = DorviVio.Windows.Common.EsMobile;

namespace DorviVio.Windows.Common.ResultHandlers
{
    public class ValidateNameResultHandler : SoapResultHandler
    {
        /// <summary>
        /// Must match the response shape: when false the response is cast to
        /// EsMobile.ValidateNameResult, and when true it is cast to string.
        /// </summary>
        public bool IsResultString { get; set; }

        public ValidateNameResultHandler(bool isResString)
        {
            IsResultString = isResString;
        }

        public override SoapResult HandleResult(object serverResponse)
        {
            ValidateNameSoapResult res = new ValidateNameSoapResult();

            // A response of any other type leaves res.Result unassigned.
            if (typeof(string).IsInstanceOfType(serverResponse) || typeof(EsMobile.ValidateNameResult).IsInstanceOfType(serverResponse))
            {
                res.Result = new Data.ValidateNameResult();
                if (!IsResultString)
                {
                    EsMobile.ValidateNameResult validateResult = (EsMobile.ValidateNameResult)serverResponse;
                    // Code 0 with Result true means the name is valid. Code -6 with Result false
                    // means it is invalid and carries the suggested ValidName and StorageConfig.
                    // Any other combination leaves the new result's fields untouched.
                    if (validateResult.ResultCode == 0 && validateResult.Result)
                    {
                        res.Result.IsValid = true;
                        res.Result.ValidName = string.Empty;
                    }
                    else if (validateResult.ResultCode == -6 && !validateResult.Result)
                    {
                        res.Result.IsValid = false;
                        res.Result.ValidName = validateResult.ValidName;
                        res.Result.StorageConfig = validateResult.StorageConfig;
                    }
                }
                else
                {
                    string resString = (string)serverResponse;
                    string[] resArray = resString.Split(";".ToCharArray());
                    if (resArray.Length > 0)
                    {
                        // Only the first field matters: "0;..." is valid, and anything else, such
                        // as "-6;name", is invalid with an empty ValidName.
                        res.Result.IsValid = resArray[0] == "0";
                        res.Result.ValidName = string.Empty;
                    }
                }
            }

            return res;
        }
    }
}
