/*
 * Represents a queued background sync task as a file-activity item identified by its task type.
 * The constructor reads the type's priority attribute, starts an empty folder list and marks the
 * item as a sync action. Description and icon come from a per-type table built from application
 * resources; unlisted types fall back to the type name or a blank icon.
 */
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Sync.Timers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using DorviVio.Windows.FileActivity.ViewModel;
    using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
    using DorviVio.Windows.FileActivity.ViewModel.Main;
    using DorviVio.Windows.LocalStore;
    using DorviVio.Windows.Sync.Attributes;
    using DorviVio.Windows.Sync.Services;
    using DorviVio.Windows.Sync.ViewModel.FileActivity;

    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class FileActivitySyncItem : FileActivityItem
    {
        public FileActivitySyncItem(Type taskType) : this(taskType, null)
        {
        }

        public FileActivitySyncItem(Type taskType, StorageItem storageItem) : base(storageItem)
        {
            TaskType = taskType;
            // Task types marked [Priority(Priority.High)] are taken ahead of the queue.
            IsHighPriority = ((PriorityAttribute)Attribute.GetCustomAttribute(taskType, typeof(PriorityAttribute)))?.Priority == Priority.High;
            FoldersToProcess = new List<string>();
            // Every sync item is a sync action; setting its action also refreshes its icon, now
            // that TaskType is known.
            IsSyncAction = true;
            Action = FileActivityAction.SyncAction;
        }

        public Type TaskType { get; set; }

        /// <summary>
        /// Set only in the constructor, so changing TaskType later leaves the priority unchanged.
        /// </summary>
        public bool IsHighPriority { get; private set; }

        /// <summary>
        /// Read-only reference: callers fill this one list rather than replacing it.
        /// </summary>
        public List<string> FoldersToProcess { get; }

        public ESFiles ESFile { get; set; }

        public SyncType SyncType { get; set; }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public override string ActionDescription => TaskType == null || !sActionDescriptions.ContainsKey(TaskType) ? TaskType?.Name ?? "Not defined!" : (sActionDescriptions[TaskType].Description ?? "Not defined!");

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public override string ActionName => TaskType?.FullName;
        protected override void UpdateActionIcon()
        {
            // A null type, an unlisted type and an entry without an icon all get the FontAwesome
            // style with a zero character code.
            this.ActionIcon = TaskType == null || !sActionDescriptions.ContainsKey(TaskType) ? new IconInfo() { Style = sFontAwesomeStyle, Code = '\0' } : sActionDescriptions[TaskType].Icon ?? new IconInfo() { Style = sFontAwesomeStyle, Code = '\0' };
        }

        private static Style sFontAwesomeStyle => Application.Current.Resources["FontAwesome"] as Style;

        private static Dictionary<Type, FileActivityTimerActionDescription> sActionDescriptions
        {
            get
            {
                // The table is rebuilt from resources on every read, so each lookup rescans the
                // whole array.
                var array = Application.Current.Resources["FileActivitySyncActionDescriptions"] as FileActivityTimerActionDescription[];
                var dictionary = new Dictionary<Type, FileActivityTimerActionDescription>();
                // Two descriptions sharing a TaskType make Add throw ArgumentException.
                array.ToList().ForEach(ad => dictionary.Add(ad.TaskType, ad));
                return dictionary;
            }
        }
    }
}
