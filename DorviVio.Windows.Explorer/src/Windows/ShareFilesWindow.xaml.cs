/*
 * Shows the Share Files window for a list of storage items. After the XAML loads, it builds a
 * ShareFilesWindowState from that list and makes it the data context, with no container involved.
 */
#region

using System.Collections.Generic;
using System.Windows;
using DorviVio.Windows.Explorer.ViewModel.ShareFiles;
using DorviVio.Windows.FileActivity.ViewModel.Main;

#endregion

namespace DorviVio.Windows.Explorer.Windows;

/// <summary>
/// Interaction logic for the Share Files window.
/// </summary>
public partial class ShareFilesWindow : DorviVioWindow
{
	#region CTR

	public ShareFilesWindow(
		IList<StorageItem> files)
	{
		InitializeComponent();

		this.DataContext = new ShareFilesWindowState(files);
	}

	#endregion
}
