/*
 * Wraps the Result of an EsMobile.GetFileHashResult in a FileHashExtended. Any other reply, null
 * included, gets an empty FileHashExtended, so Result is never null.
 */
using System;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Common.ResultHandlers
{
	public class GetFileHashResultHandler : SoapResultHandler
	{
		public override SoapResult HandleResult(Object serverResponse)
		{
			GetFileHashSoapResult result = new GetFileHashSoapResult();
			// IsInstanceOfType returns false for null, which sends a null reply to the empty-hash
			// branch.
			if (typeof(EsMobile.GetFileHashResult).IsInstanceOfType(serverResponse))
			{
				var gfhr = (EsMobile.GetFileHashResult)serverResponse;
				result.Result = new FileHashExtended(gfhr.Result);
			}
			else
				result.Result = new FileHashExtended();
			return result;
		}
	}
}
