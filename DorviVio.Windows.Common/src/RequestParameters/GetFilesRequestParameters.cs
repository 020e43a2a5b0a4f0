using DorviVio.Windows.Common.Soap;
using GalsaRio.Log;

namespace DorviVio.Windows.Common.RequestParameters
{
	public class GetFilesRequestParameters : ISoapRequestParameters
	{
		/// <summary>
		/// Set once by the constructor and returned unchanged by Timeout.
		/// </summary>
		int fTimeout;

		public int Timeout => fTimeout;

		/// <summary>
		/// Initializes a new instance of the <see cref="GetFilesRequestParameters"/> class.
		/// </summary>
		/// <param name="timeout">The timeout.</param>
		public GetFilesRequestParameters(int timeout)
		{
			fTimeout = timeout;
		}
	}
}
