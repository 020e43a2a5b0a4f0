/*
 * Exception that carries a numeric ResultCode beside its message, with an optional inner exception
 * for wrapped failures.
 */
using System;

namespace DorviVio.Desktop.ApiClient {
	public class ApiException : Exception {

		public int ResultCode { get; }

		public ApiException(int resultCode, string ErrorMessage) : base(ErrorMessage) {
			ResultCode = resultCode;
		}

		public ApiException(int resultCode, string ErrorMessage, Exception innerException) : base(ErrorMessage, innerException) {
			ResultCode = resultCode;
		}
	}
}
