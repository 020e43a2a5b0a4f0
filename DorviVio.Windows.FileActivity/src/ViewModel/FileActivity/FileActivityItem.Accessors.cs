/*
 * Holds the backing fields and get/set helpers behind the item's properties, static loaders that
 * read lookup arrays from the WPF application resources, and the logic that turns the queued
 * actions into a description text and an icon. Two queues are shared state here: pending actions
 * in fActions and finished ones in fProcessedActions, both read when building the description. The
 * loaders read Application.Current.Resources, so they need a running application with those
 * resource keys defined. Each item can also be exported as a quoted CSV row that matches the
 * columns from GetCsvHeader.
 */
using DorviVio.Windows.FileActivity.Attributes;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
	#region Types

	public partial class FileActivityItem
	{
		#region Properties

		private IIsOnlineProvider OnlineProvider = null;
		private long? ParentId;

		private StorageItem TargetStorageItem = null;
		private FileActivityFailureKind FailureKind2;
		private int ProgressPercentStore = 0;
		private DateTime StartedAt = DateTime.MinValue;
		private DateTime FinishedAt = DateTime.MinValue;
		/// <summary>
		/// Pending actions in FIFO order; together with fProcessedActions they make up the action
		/// history shown to the user.
		/// </summary>
		private Queue<FileActivityAction> fActions = new Queue<FileActivityAction>();
		private Queue<FileActivityAction> fProcessedActions = new Queue<FileActivityAction>();
		private IconInfo Icon = null;
		private Exception LastError = null;
		private string ErrorText = null;

		private static string LoadSourceUserText()
		{
			// The "as" cast gives null instead of throwing when the resource has another type.
			return Application.Current.Resources["StringSourceUser"] as string;
		}

		private static string LoadSourceSyncText()
		{
			return Application.Current.Resources["StringSourceSync"] as string;
		}

		private static string LoadSourceFswText()
		{
			return Application.Current.Resources["StringSourceFSW"] as string;
		}

		private static FileActivityActionIconInfo[] LoadActionIcons()
		{
			return Application.Current.Resources["FileActivityActionIcons"] as FileActivityActionIconInfo[];
		}

		private static Style LoadFontAwesomeStyle()
		{
			return Application.Current.Resources["FontAwesome"] as Style;
		}

		private static Dictionary<FileActivityAction, string> LoadActionDescriptions()
		{
			// Each action may appear only once in the resource array, because Dictionary.Add
			// throws on a duplicate key; a null array makes ToList throw.
			FileActivityActionDecription[] descriptions = Application.Current.Resources["FileAcitivityActions"] as FileActivityActionDecription[];
			Dictionary<FileActivityAction, string> result = new Dictionary<FileActivityAction, string>();
			descriptions.ToList().ForEach(ad => result.Add(ad.Action, ad.Description));
			return result;
		}

		private static Dictionary<FileActivityStatus, string> LoadStatusDescriptions()
		{
			FileActivityStatusDescription[] descriptions = Application.Current.Resources["FileActivityStatuses"] as FileActivityStatusDescription[];
			var result = new Dictionary<FileActivityStatus, string>();
			// As with actions, a repeated status in the resource array throws here.
			descriptions.ToList().ForEach(sd => result.Add(sd.Status, sd.Description));
			return result;
		}

		private static Dictionary<Type, FileActivityTaskDescription> LoadTaskDescriptions()
		{
			FileActivityTaskDescription[] descriptions = Application.Current.Resources["FileActivityTaskDescriptions"] as FileActivityTaskDescription[];		// see Generic.xaml
			var result = new Dictionary<Type, FileActivityTaskDescription>();
			// Keyed by task type so BuildActionDescription can look up the task a subclass
			// declares through its attribute.
			descriptions.ToList().ForEach(td => result.Add(td.TaskType, td));
			return result;
		}

		private IIsOnlineProvider GetOnlineProvider()
		{
			return OnlineProvider;
		}

		private void SetOnlineProvider(IIsOnlineProvider value)
		{
			OnlineProvider = value;
		}

		private StorageItem GetStorageItem()
		{
			return TargetStorageItem;
		}

		private void SetStorageItem(StorageItem value)
		{
			TargetStorageItem = value;
		}

		private string GetStatusDescription()
		{
			// Statuses with no entry in the resource table show the text "Not defined!" instead of
			// failing.
			return sStatusDescriptions.ContainsKey(fStatus) ? sStatusDescriptions[fStatus] : "Not defined!";
		}

		private void EnqueueAction(FileActivityAction a)
		{
			fActions.Enqueue(a);
		}

		private string BuildActionDescription()
		{
			// A Custom action with pending work is described by the task type the concrete class
			// declares; the attribute is read only on the class itself, not inherited.
			if (fActions.Count > 0 && Action == FileActivityAction.Custom)
			{
				FileActivityTaskTypeAttribute ftta = GetType().GetCustomAttribute<FileActivityTaskTypeAttribute>(false);
				if (ftta?.TaskType != null)
				{
					// The indexer throws if the task type has no entry in the task table; a null
					// Description falls back to the type's name.
					return sTaskDescriptions[ftta.TaskType].Description ?? ftta.TaskType.Name;
				}
			}
			// Union keeps first-occurrence order and drops repeats, so processed [CheckOut] plus
			// pending [CheckOut, Close] gives "desc(CheckOut) / desc(Close)"; an unmapped Custom
			// action uses its own description when it has one.
			return string.Join(" / ", fProcessedActions.Union(fActions).ToList().ConvertAll(a => sActionDescriptions.ContainsKey(a) ? sActionDescriptions[a] : (a == FileActivityAction.Custom && !string.IsNullOrEmpty(CustomAction?.Description) ? CustomAction.Description : "Not defined!")));
		}

		private string GetActionName()
		{
			return Action.ToString();
		}

		protected virtual void UpdateActionIcon()
		{
			// With no pending actions the current icon is left unchanged.
			if (fActions.Count > 0)
			{
				// Prefer any action other than: CheckIn/ CheckOut / UndoCheckOut
				// because it makes the icon nicer.
				var availablActions = fActions.Where(a => a != FileActivityAction.CheckIn && a != FileActivityAction.CheckOut && a != FileActivityAction.UndoCheckOut && a != FileActivityAction.Close);
				FileActivityAction action;
				if (availablActions.Count() > 0)
				{
					action = availablActions.First();
				}
				else
				{
					// Fallback: [CheckIn, Close] picks CheckIn, while [Close] alone falls back to
					// the Action property.
					availablActions = fActions.Where(a => a != FileActivityAction.Close);
					action = availablActions.Count() > 0 ? availablActions.First() : Action;
				}

				IconInfo icon = sActionIcons.FirstOrDefault(aIcon => aIcon.Action == action)?.Icon;
				if (icon == null)
				{
					// No table entry and no custom icon: build an empty icon with the FontAwesome
					// style and a zero character code.
					if (action != FileActivityAction.Custom || CustomAction?.Icon == null)
					{
						icon = new IconInfo();
						icon.Style = sFontAwesomeStyle;
						icon.Code = '\0';
					}
					else
					{
						// A Custom action that brings its own icon uses it.
						icon = ActionIcon = CustomAction.Icon;
					}
				}

				ActionIcon = icon;
			}
		}

		private IconInfo GetIcon()
		{
			return Icon;
		}

		private void SetIcon(IconInfo value)
		{
			Icon = value;
		}

		private Exception GetError()
		{
			return LastError;
		}

		private void SetError(Exception value)
		{
			LastError = value;
		}

		private string GetErrorText()
		{
			return ErrorText;
		}

		private void SetErrorText(string value)
		{
			ErrorText = value;
		}

		private string GetLocalPathValue()
		{
			// The local path is stored in, and read from, DisplayName.
			return DisplayName;
		}

		private void SetLocalPathValue(string value)
		{
			DisplayName = value;
		}

		private string GetDisplayMessage()
		{
			// A non-empty warning takes precedence over the error message.
			return !string.IsNullOrEmpty(WarningMessage) ? WarningMessage : ErrorMessage;
		}

		private string GetWarningValue()
		{
			// The warning text is stored in Description.
			return Description;
		}

		private void SetWarningValue(string value)
		{
			Description = value;
		}

		private FileActivityItemParameters GetParameters()
		{
			return ItemParameters;
		}

		private void SetParameters(FileActivityItemParameters value)
		{
			ItemParameters = value;
		}

		private DateTime? GetStartTime()
		{
			return StartedAt2;
		}

		private void SetStartTime(DateTime? value)
		{
			StartedAt2 = value;
		}

		private DateTime? GetEndTime()
		{
			return CompletedAt;
		}

		private void SetEndTime(DateTime? value)
		{
			CompletedAt = value;
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Removes both event handlers, so a detached child stops notifying this item when it or
		/// its children finish.
		/// </summary>
		private void DetachChildItem(FileActivityItem i)
		{
			i.Finished -= ChildItem_Finished;
			i.AllChildItemsFinished -= ChildItem_AllChildItemsFinished;
		}

		private ReadOnlyCollection<FileActivityItem> GetChildItems()
		{
			// The ReadOnlyCollection wraps the live list rather than copying it, so later changes
			// to _childItems show through.
			return new ReadOnlyCollection<FileActivityItem>(_childItems);
		}

		private CustomActionItem GetCustomAction()
		{
			return customActionItem;
		}

		private void SetCustomAction(CustomActionItem value)
		{
			customActionItem = value;
		}

		private FileActivityStatusData CreateStatusData()
		{
			// Snapshot of the status, the offline-start flag and the count of failed attempts.
			return new FileActivityStatusData { Status = Status, IsCanStartOffline = IsCanStartOffline, FailedAttempts = FailedAttempts };
		}

		/// <summary>
		/// 获取表头。
		/// </summary>
		/// <param name="delimiter">分隔符。</param>
		/// <returns>表头字符串。</returns>
		public static string GetCsvHeader(string delimiter = ",")
		{
			// Nine quoted column titles, in the same order as the values in ToCsvString.
			return string.Join(delimiter, new object[]
			{
				Application.Current.Resources["StringName"],
				Application.Current.Resources["StringPath"],
				Application.Current.Resources["StringStatus"],
				Application.Current.Resources["StringAction"],
				Application.Current.Resources["StringSource"],
				Application.Current.Resources["StringStartTime"],
				Application.Current.Resources["StringEndTime"],
				Application.Current.Resources["StringDuration"],
				Application.Current.Resources["StringMessage"],
			}.Select(value => $"\"{value}\""));
		}

		/// <summary>
		/// Gets the serialization of the current object based on the value of each property separated by the specified delimiter.
		/// If the delimiter is a comma (default), the method will return a comma separated value (CSV) row.
		/// </summary>
		/// <param name="delimiter">The delimiter to separate the values of each property. The default value is a comma.</param>
		/// <returns></returns>
		public string ToCsvString(string delimiter = ",")
		{
			// A null StartTime or EndTime becomes an empty quoted field; times use the culture's
			// short "g" format, and the source column shows the sync or user text depending on
			// IsSyncAction.
			var csv = string.Join(delimiter,
				new string[]
				{
					StorageItem.Title,
					StorageItem.FullPath,
					Status.ToString(),
					ActionDescription,
					IsSyncAction ? sSourceSync : sSourceUser,
					StartTime?.ToString("g"),
					EndTime?.ToString("g"),
					Duration.ToString(),
					ErrorMessage
				}.Select(value => $"\"{value}\"")
			);

			return csv;
		}

		public override string ToString()
		{
			// Compact one-line summary of action, status, progress, error, path and storage item.
			return $"{Action} | {Status}: {ProgressPercent}% | Error - {ErrorMessage} | LocalPath - {LocalPath} | {StorageItem}";
		}

		#endregion Methods
	}

	#endregion Types
}
