/*
 * View model for a list of watched items (WatchesItemEx), driven by commands from its view.
 * Between Loaded and Unloaded it listens on the messenger for UpdateMonitorItemMessage and adds or
 * removes items on the UI dispatcher. Selection changes from the view update the selection flags,
 * the tri-state select-all value and the action label. Sort settings change either by swapping in
 * a new FilesSortMode or by editing the current one in place.
 */
using Autofac;
using CommunityToolkit.Mvvm.Input;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PropertyChanged;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Application = System.Windows.Application;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
	[NotifyPropertyChanged]
	[AddINotifyPropertyChangedInterface]
	public class WatchesUCState
	{
		[NotNavigable] static NLog.Logger Logger;
		static WatchesUCState()
		{
			Logger = NLog.LogManager.GetCurrentClassLogger();
		}

		readonly IMessenger _messenger;

		/// <summary>
		/// Read from the application resources on every access. It yields null when the
		/// "StringWatch" value is missing or is not a string.
		/// </summary>
		[NotNavigable]
		static string sStringWatch { get { return Application.Current.Resources["StringWatch"] as string; } }

		[NotNavigable]
		public string StringWatchAction { get; set; } = sStringWatch;
		public bool IsLoading { get; set; } = false;
		[NotNavigable]
		public bool IsNotLoading { get { return !IsLoading; } }

		public FilesViewMode FilesViewMode { get; private set; }

		public FilesSortMode FilesSortMode { get; private set; }

		public ObservableCollection<WatchesItemEx> WatchesItems { get; set; }
		public IList<object> SelectedFiles { get; set; }

		public object SelectedFile { get; set; }
		public bool IsListMode => FilesViewMode.Type == FilesViewModeType.List;
		public bool IsIconsMode => FilesViewMode.Type == FilesViewModeType.Icons;

		public bool IsOnline { get; set; } = false;
		public bool IsAnyFileSelected { get; set; } = false;
		public bool IsSingleFileSelected { get; set; } = false;
		[NotNavigable]
		protected bool isSelectedFilesChangedProcessing = false;

		/// <summary>
		/// Tri-state value. Null means a partial selection.
		/// </summary>
		private bool? isAllFilesAndFoldersSelected = false;
		public bool? IsAllFilesAndFoldersSelected
		{
			get { return isAllFilesAndFoldersSelected; }
			// A null assigned outside SelectedFilesChangedExecute is stored as true, so only the
			// selection handler can leave this indeterminate. The log line prints the old value,
			// not the incoming one.
			set
			{
				Logger.Info("isAllFilesAndFoldersSelected: {0}, isSelectedFilesChangedProcessing: {1}", isAllFilesAndFoldersSelected, isSelectedFilesChangedProcessing);
				if (!value.HasValue && !isSelectedFilesChangedProcessing)
					isAllFilesAndFoldersSelected = true;
				else
					isAllFilesAndFoldersSelected = value;
			}
		}

		public ICommand FileMouseLeftDoubleClickCommand { get; private set; }
		public ICommand SelectedFilesChangedCommand { get; protected set; }
		public ICommand SelectedFileChangedCommand { get; protected set; }
		public ICommand ChangeFilesSortModeCommand { get; private set; }
		public ICommand OpenFileLocationCommand { get; }
		public ICommand ShowFileWatchCommand { get; }
		public ICommand ShowMonitorActivityCommand { get; }
		public ICommand LoadedCommand { get; private set; }
		public ICommand UnloadedCommand { get; private set; }

		public WatchesUCState(ILifetimeScope resolver, IMainWindowState parentViewModel, IMessenger messenger)
		{
			_messenger = messenger;
			ParentViewModel = parentViewModel;
			SelectedFiles = new List<object>();
			FilesViewMode = FilesViewMode.ListMode;
			FilesSortMode = new FilesSortMode();
			WatchesItems = new ObservableCollection<WatchesItemEx>();
			FileMouseLeftDoubleClickCommand = new RelayCommand<WatchesItemEx>(FileDoubleClickExecute);
			SelectedFilesChangedCommand = new DelegateCommand(SelectedFilesChangedExecute);
			SelectedFileChangedCommand = new DelegateCommand(SelectedFileChanged);
			ChangeFilesSortModeCommand = new DelegateCommand(ChangeFilesSortMode);
			// Both commands stay null when there is no parent. FileDoubleClickExecute allows for
			// that with ?.
			OpenFileLocationCommand = parentViewModel?.OpenFileLocationCommand;
			ShowFileWatchCommand = parentViewModel?.ShowFileWatchCommand;
			ShowMonitorActivityCommand = resolver.Resolve<ShowMonitorActivityCommand>();
			LoadedCommand = new DelegateCommand(Loaded);
			UnloadedCommand = new DelegateCommand(Unloaded);
		}

		#region -   Others   -

		protected IMainWindowState ParentViewModel;

		private void Loaded(object parameter)
		{
			// Item updates reach this view model only between Loaded and Unloaded.
			_messenger.Register<UpdateMonitorItemMessage>(this, UpdateMonitorItemMessageHandler);
		}

		private void Unloaded(object parameter)
		{
			_messenger.Unregister<UpdateMonitorItemMessage>(this, UpdateMonitorItemMessageHandler);
		}
		private void UpdateMonitorItemMessageHandler(UpdateMonitorItemMessage message)
		{
			// Messages whose item has no fileUrl are ignored.
			if (message.WatchesItem?.TrackItem?.fileUrl == null)
				return;

			var wItem = WatchesItems.FirstOrDefault(item => item.TrackItem.fileUrl == message.WatchesItem.TrackItem.fileUrl);

			// Items are matched by fileUrl. An id of 0 removes an existing match, and a positive
			// id adds an item that is not yet listed. For example, an unknown url with id 5 is
			// added, while a known url with id 5 or an unknown url with id 0 changes nothing. The
			// change runs on the dispatcher, which is the UI thread the bound collection belongs
			// to.
			if (wItem != null && message.WatchesItem.TrackItem.TrackChangesItemId == 0)
			{
				Application.Current.Dispatcher.InvokeAsync(() =>
				{
					WatchesItems.Remove(wItem);
				});
			}
			else if (wItem == null && message.WatchesItem.TrackItem.TrackChangesItemId > 0)
			{
				Application.Current.Dispatcher.InvokeAsync(() =>
				{
					WatchesItems.Add(message.WatchesItem);
				});
			}
		}

		public void ClearFiles()
		{
			SetFiles(new ObservableCollection<WatchesItemEx>());
		}

		public void SetFiles(IEnumerable<WatchesItemEx> files)
		{
			// Replaces the collection instead of clearing it. Copying the sort mode into a new
			// instance sets FilesSortMode again with unchanged values.
			WatchesItems = new ObservableCollection<WatchesItemEx>(files);
			FilesSortMode = new FilesSortMode
			{
				Type = FilesSortMode.Type,
				SortDirection = FilesSortMode.SortDirection
			};
		}

		protected virtual void FileDoubleClickExecute(WatchesItemEx selectedItem)
		{
			OpenFileLocationCommand?.Execute(selectedItem);
		}

		protected virtual void SelectedFileChanged(object oSelectedItem)
		{
			SelectedFile = oSelectedItem as WatchesItemEx;
		}

		protected virtual void SelectedFilesChangedExecute(object oSelectedItems)
		{
			// While this flag is set, IsAllFilesAndFoldersSelected accepts null.
			this.isSelectedFilesChangedProcessing = true;
			try
			{
				var selectedItems = oSelectedItems as IList<object>;
				if (selectedItems != null)
				{
					SelectedFiles = selectedItems;

					var count = selectedItems.Count();
					IsAnyFileSelected = count > 0;
					IsSingleFileSelected = count == 1;
					// With 5 items: 5 selected gives true, 0 gives false, and 3 gives null. With
					// an empty list and no selection the result is false.
					IsAllFilesAndFoldersSelected = selectedItems.Count > 0 && selectedItems.Count == WatchesItems.Count ? true
						: selectedItems.Count == 0 ? false
						: (bool?)null;

					// The label comes from the item only when exactly one is selected. Otherwise
					// it becomes null, and the finally block puts back the default.
					var item = IsSingleFileSelected ? selectedItems.First() as WatchesItemEx : null;
					StringWatchAction = item?.StringWatchAction;
				}
			}
			finally
			{
				// This also runs when the argument is not an IList<object>, in which case the
				// selection state is left as it was.
				if (StringWatchAction == null) StringWatchAction = sStringWatch;
				this.isSelectedFilesChangedProcessing = false;
			}
		}

		/// <summary>
		/// The runtime type of the argument picks which half of the sort mode changes. Any other
		/// value, including null, is ignored. Each change builds a new instance.
		/// </summary>
		private void ChangeFilesSortMode(object modeValue)
		{
			if (modeValue is FilesSortModeType)
			{
				FilesSortMode = new FilesSortMode
				{
					Type = (FilesSortModeType)modeValue,
					SortDirection = FilesSortMode.SortDirection
				};
			}
			else if (modeValue is ListSortDirection)
			{
				FilesSortMode = new FilesSortMode
				{
					Type = FilesSortMode.Type,
					SortDirection = (ListSortDirection)modeValue
				};
			}
		}

		public void SortingModeChangedCallback(string sortMemberPath, ListSortDirection? sortDirection)
		{
			// Unlike ChangeFilesSortMode, this edits the current FilesSortMode in place.
			if (!string.IsNullOrEmpty(sortMemberPath) && "Title".Equals(sortMemberPath))
			{
				// If sorting by two different properties is applied on one GridViewColumn (ie. the_SharedFile.Title and the_SharedFile.MimeType are one MemberBinding),
				// we need to set Type of FilesSortMode to that defined in GridViewColumn
				FilesSortMode.Type = FilesSortModeType.ByName;
			}
			// Any sort column other than "Title" keeps the current Type and only takes the new
			// direction. The direction may be null.
			FilesSortMode.SortDirection = sortDirection;
		}
		#endregion
	}
}
