using System;
using DorviVio.Windows.Common.Soap;
using GalsaRio.Log;

namespace DorviVio.Windows.Common.RequestParameters
{
	public class GetFileHashRequestParameters : ISoapRequestParameters
	{
		int fTimeout;

		/// <summary>
		/// The getfilehashtimeoutcoef
		/// </summary>
		static float fGetFileHashTimeoutCoef = 0.2f;
		public int Timeout => fTimeout;

		/// <summary>
		/// Initializes a new instance of the <see cref="GetFileHashRequestParameters"/> class.
		/// </summary>
		/// <param name="fileSize">The filesize.</param>
		public GetFileHashRequestParameters(long fileSize)
		{
			fTimeout = CalculateGetFileHashTimeout(fileSize);
		}

		/// <summary>
		/// The calculatetimeout
		/// </summary>
		/// <param name="fileSize">The file size in Bytes.</param>
		public static int CalculateGetFileHashTimeout(long fileSize)
		{
			Logger.Info("fileSize - {0}", fileSize);

			// One minute in milliseconds; the final timeout is always a whole multiple of this
			// base, never less than two minutes.
			int defaultTimeout = 1 * 60 * 1000;

			double defaultTimeoutCoef = 2;

			// Size is rounded up to whole gigabytes, so 1 byte gives 1 and 1.5 GB gives 2.
			double fileSizeGb = Math.Ceiling((double) fileSize / 1024 / 1024 / 1024);

			Logger.Info("fileSizeGb - {0:0.00}", fileSizeGb);

			// Files of 1 GB or less keep the two-minute default.
			if (fileSizeGb > 1)
			{
				// Minutes at 0.2 per gigabyte, rounded up: 20 GB gives 4, so 240000 ms; 10 GB
				// gives 2, which does not beat the default and stays 120000 ms.
				double timeout = Math.Ceiling(fileSizeGb * fGetFileHashTimeoutCoef);

				Logger.Info("timeout - {0:0.00}min", timeout);

				if (timeout > defaultTimeoutCoef)
				{
					defaultTimeoutCoef = timeout;
				}
			}

			// The multiplier counts minutes, so the product is milliseconds.
			int totalExecutingTimeout = Convert.ToInt32(Math.Ceiling(defaultTimeoutCoef * defaultTimeout));

			Logger.Info("timeout - {0}ms", totalExecutingTimeout);

			return totalExecutingTimeout;
		}
	}
}
