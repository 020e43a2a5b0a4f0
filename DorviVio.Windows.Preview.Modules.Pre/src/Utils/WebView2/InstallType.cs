namespace DorviVio.Windows.Preview.Modules.PreviewDocument.Utils.WebView2
{
	/// <summary>
	/// How the WebView2 runtime is present on the machine.
	/// </summary>
	public enum InstallType
	{
		NotInstalled,
		EVERGREEN
	}
}
