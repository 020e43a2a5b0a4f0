/*
 * Holds the main window's bindable state: backing fields with pass-through properties for status,
 * history, search text and taskbar item, plus command properties that only the class itself can
 * assign. The status getter substitutes a default when unset, while the title and debug state are
 * read from shared sources instead of being stored here.
 */
namespace DorviVio.Windows.Explorer.ViewModel.Main
{
	using System;
	using System.Collections.ObjectModel;
	using System.Windows.Input;
	using CommunityToolkit.Mvvm.Messaging;
	using ApiClient;
	using DorviVio.Desktop.Core.Shell;
	using DorviVio.Desktop.Core.Shell.Filesystem;
	using DorviVio.Windows.FileActivity.Interfaces;
	using DorviVio.Windows.Sync.Message;
	using Filesystem;
	using GongSolutions.Wpf.DragDrop;
	using Interfaces;
	using Message;
	using Navigation;
	using PostSharp.Patterns.Model;
	using Taskbar;

	public partial class MainWindowState : IWaitableFilesViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
	{
		#region Private members

		/// <summary>
		/// Null until assigned; readers go through StatusInfo, which maps null to
		/// StatusInfo.Undefined.
		/// </summary>
		private StatusInfo _statusInfo;
		private ObservableCollection<HistoryItem> _history;
		private String _searchText;
		private TaskbarItem _taskbarItem;

		#endregion Private members

		#region Public members

		/// <summary>
		/// Computed on each read, so the title follows ApplicationDirector.ApplicationName with no
		/// stored copy.
		/// </summary>
		public String WindowTitle { get { return ApplicationDirector.ApplicationName; } }

		/// <summary>
		/// Callers never get null: an unset or null-assigned status reads back as
		/// StatusInfo.Undefined.
		/// </summary>
		public StatusInfo StatusInfo { get { return _statusInfo ?? StatusInfo.Undefined; } set { _statusInfo = value; } }

		public ObservableCollection<HistoryItem> HistoryItems { get { return _history; } set { _history = value; } }

		public String SearchText { get { return _searchText; } set { _searchText = value; } }

		/// <summary>
		/// Every access returns the same MainWindowDebugState.Instance, so all MainWindowState
		/// objects share one debug state.
		/// </summary>
		public MainWindowDebugState Debug => MainWindowDebugState.Instance;

		public TaskbarItem TaskbarItem { get { return _taskbarItem; } set { _taskbarItem = value; } }
		#endregion Public members

		#region Routed Commands

		/// <summary>
		/// Private setters mean only MainWindowState code can assign these commands; bindings can
		/// only read them.
		/// </summary>
		public ICommand FileMouseLeftDoubleClickCommand { get; private set; }
		public ICommand FAOpenDownloadedFileCommand { get; private set; }

		public ICommand SelectedFolderChanged { get; private set; }
		public ICommand SelectedFilesChanged { get; private set; }
		public ICommand SelectedFileChangedCommand { get; private set; }

		public ICommand BeginningEditCommand { get; private set; }
		public ICommand RenameFileEnding { get; private set; }
		public ICommand EnterKeyCommand { get; private set; }

		public ICommand DeleteFilesCommand { get; private set; }

		public ICommand BreadCrumbsFocusCommand { get; private set; }

		#endregion Routed Commands
	}
}
