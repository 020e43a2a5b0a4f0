/*
 * Base for turning a raw server response into a SoapResult; subclasses implement HandleResult.
 */
using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.Soap
{
	public abstract class SoapResultHandler
	{
		public abstract SoapResult HandleResult(object serverResponse);

		protected T GetWrongSoapResult<T>(T res, object serverResponse) where T : SoapResult
		{
			// Marks the caller's result in place with code -10000, naming the unexpected response
			// type or reporting null.
			res.ErrorCode = -10000;
			res.ErrorMessage = serverResponse != null ? string.Format("The response type is wrong - '" + serverResponse.GetType().FullName + "'") : "The response is null!"; ;
			return res;
		}
	}
}
