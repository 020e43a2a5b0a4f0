/*
 * Defines a SOAP error exception holding display text, a numeric code, a message and details, plus
 * a restricted-folder subtype whose code is fixed at -7. SoapHandlerException is built from raw
 * fields or from a SoapResult, and the SoapResult form also stores the result. The subtype is
 * built from fields, a result or an existing SoapHandlerException, and BaseException turns it back
 * into a plain SoapHandlerException.
 */
using System;
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.Exceptions
{
    public class DorviVioRestrictedFolderException : SoapHandlerException
    {
        public static readonly int ERROR_CODE_RESTRICTED_BY_IP = -7;

        /// <summary>
        /// ErrorCode is always ERROR_CODE_RESTRICTED_BY_IP, whatever code is passed; a result's own
        /// ErrorCode coming through the next constructor is dropped the same way.
        /// </summary>
        public DorviVioRestrictedFolderException(string text, int code, string message, string details)
        : base(text, ERROR_CODE_RESTRICTED_BY_IP, message, details)
        {
        }
        /// <summary>
        /// Unlike the base type's SoapResult constructor, this path never stores the result, so
        /// Result stays null; a null result also gives a null message and details.
        /// </summary>
        public DorviVioRestrictedFolderException(string text, SoapResult result)
            : this(text, result?.ErrorCode ?? ERROR_CODE_RESTRICTED_BY_IP, result?.ErrorMessage,
                  result?.ErrorDetails)
        {
        }
        /// <summary>
        /// Copies text, message and details from shex, but not its Result, code or inner exception.
        /// </summary>
        public DorviVioRestrictedFolderException(SoapHandlerException shex)
            : base(shex.Text, ERROR_CODE_RESTRICTED_BY_IP, shex.ErrorMessage, shex.ErrorDetails)
        {
        }
        /// <summary>
        /// Builds a new instance on each read, with Result and inner exception unset.
        /// </summary>
        public SoapHandlerException BaseException =>
            new SoapHandlerException(Text, ERROR_CODE_RESTRICTED_BY_IP, ErrorMessage, ErrorDetails);
    }

    public class SoapHandlerException : Exception
    {
        public SoapHandlerException(string text, int code, string message, string details)
            : base(text)
        {
            this.Text = text;
            this.ErrorCode = code;
            this.ErrorMessage = message;
            this.ErrorDetails = details;
        }

        public SoapHandlerException(string text, int code, string message, string details, Exception innerException)
            : base(text, innerException)
        {
            this.Text = text;
            this.ErrorCode = code;
            this.ErrorMessage = message;
            this.ErrorDetails = details;
        }

        /// <summary>
        /// A null result gives code 0 with a null message and details, and Result stores the given
        /// result, null included.
        /// </summary>
        public SoapHandlerException(string text, SoapResult result)
            : this(text, result?.ErrorCode ?? 0, result?.ErrorMessage, result?.ErrorDetails)
        {
            Result = result;
        }

        public SoapHandlerException(string text, SoapResult result, Exception innerException)
            : this(text, result?.ErrorCode ?? 0, result?.ErrorMessage, result?.ErrorDetails, innerException)
        {
            Result = result;
        }

        public string Text { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorDetails { get; set; }
        public SoapResult Result { get; set; }
    }
}
