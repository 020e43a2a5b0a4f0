/*
 * Groups a share's owner, share id, path and two flags into a view-model whose setters raise
 * property-change notifications.
 */
using System.Windows;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles
{
	/// <summary>
	/// Both attributes weave change notification into the auto-properties at build time, so the
	/// plain setters still notify bindings.
	/// </summary>
	[NotifyPropertyChanged]
	[AddINotifyPropertyChangedInterface]
	public class SharedFilesPath
	{
		public string Owner { get; set; }
		public string ShareId { get; set; }
		public string Path { get; set; }
		public bool IsLoaded { get; set; }
		public bool IsFilterOutShareToSender { get; set; }
	}
}
