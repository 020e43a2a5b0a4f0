/*
 * Reports the installed WebView2 runtime version and turns any exception from the runtime query
 * into an empty string, which InstallInfo treats as not installed.
 */
using Microsoft.Web.WebView2.Core;
using System;

namespace DorviVio.Windows.Preview.Modules.PreviewDocument.Utils.WebView2
{
    public static class Detector
    {
		public static InstallInfo GetInfo()
		{
			var version = GetWebView2Version();

			return new InstallInfo(version);
		}

		private static string GetWebView2Version()
		{
			try
			{
                return CoreWebView2Environment.GetAvailableBrowserVersionString();
			}
			catch (Exception)
			{
				return "";
			}
		}
    }
}
