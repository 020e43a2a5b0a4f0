/*
 * Wraps a runtime version string and classifies it as NotInstalled or EVERGREEN for the detection
 * callers.
 */
using Microsoft.Web.WebView2.Core;
using System;

namespace DorviVio.Windows.Preview.Modules.PreviewDocument.Utils.WebView2
{
	public class InstallInfo
	{
		public InstallInfo(string version) => Version = version;

		public string Version { get; }

		public InstallType InstallType
		{
			get
			{
				// For any non-empty version IsNullOrEmpty is false, giving EVERGREEN; for an empty
				// string no Contains test matches, so all four hold and the result is
				// NotInstalled.
				if (!Version.Contains("dev") && !Version.Contains("beta") && !Version.Contains("canary") && string.IsNullOrEmpty(Version))
				{
					return InstallType.NotInstalled;
				}
				else
				{
					return InstallType.EVERGREEN;
				}
			}
		}
	}
}
