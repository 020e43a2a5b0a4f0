/*
 * Shows partially uploaded temp files for one storage. Both constructors go through Initialize,
 * which sets the data context only when a state is given and always binds the grid to TempFiles.
 */
#region

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Explorer.ViewModel.TempFiles;

#endregion

namespace DorviVio.Windows.Explorer.Windows;

/// <summary>
/// Interaction logic for the Temp Files window.
/// </summary>
public partial class TempFilesWindow : DorviVioWindow
{
	#region CTR

	/// <summary>
	/// For designer only.
	/// </summary>
	public TempFilesWindow()
	{
		InitializeComponent();
		// The designer path passes null, so the DataContext stays unset while the grid binding is
		// still created.
		Initialize(null);
	}

	public TempFilesWindow(
		List<PartialUploadFileInfo> partialUploadFileInfos,
		string storageName)
	{
		InitializeComponent();

		Initialize(
			new TempFilesWindowState(
				this,
				partialUploadFileInfos,
				storageName));
	}

	void Initialize(
		TempFilesWindowState state)
	{
		// If state is null, the existing DataContext is left untouched rather than cleared.
		if (state != null)
		{
			DataContext = state;
		}

		dgTempFiles.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("TempFiles"));
	}

	#endregion
}
