/*
 * Holds the view-model state for one file activity: its status, pending actions, progress, failure
 * and retry data, and messages. The Status, ProgressPercent and Action properties opt out of
 * automatic change notification and signal changes themselves through
 * NotifyPropertyChangedServices. Progress is computed from two action queues, fActions and
 * fProcessedActions, plus a percentage for the current action. Setting Status resets that
 * percentage when the item is not in progress and raises Finished when it is finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Interfaces;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System.Windows;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity {
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class FileActivityItem {
        private FileActivityStatus fStatus;
        private int fProgressPercent;
        /// <summary>
        /// These static members are expression-bodied, so each read calls its Load method again and
        /// nothing is cached here.
        /// </summary>
        private static string sSourceUser => LoadSourceUserText();
        private static string sSourceSync => LoadSourceSyncText();
        private static string sSourceFSW => LoadSourceFswText();
        private static FileActivityActionIconInfo[] sActionIcons => LoadActionIcons();
        private static System.Windows.Style sFontAwesomeStyle => LoadFontAwesomeStyle();
        public DorviVio.Windows.FileActivity.Interfaces.IIsOnlineProvider IsOnlineProvider { get; set; }
        private static System.Collections.Generic.Dictionary<DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityAction, string> sActionDescriptions => LoadActionDescriptions();
        private static System.Collections.Generic.Dictionary<DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityStatus, string> sStatusDescriptions => LoadStatusDescriptions();
        private static System.Collections.Generic.Dictionary<System.Type, DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityTaskDescription> sTaskDescriptions => LoadTaskDescriptions();
        public event System.Action<DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem> Finished;
        public event System.Action<DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem> AllChildItemsFinished;
        public event System.Action<DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem> CancelRequested;
        public System.Nullable<long> Id { get; set; }
        public DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem StorageItem { get; set; }
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityStatus Status {
            get {
                return fStatus;
            }
            // The field is assigned first so that IsProgress and IsFinished test the new status.
            // StatusDescription is signalled too, because its value comes from a method and is
            // excluded from automatic notification.
            set {
                fStatus = value;
                if (!IsProgress) {
                    ProgressPercent = 0;
                }
                if (IsFinished) {
                    InvokeFinished();
                }
                NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(Status));
                NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(StatusDescription));
            }
        }
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public virtual string StatusDescription => GetStatusDescription();
        public DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityFailureKind FailureKind { get; set; }
        public int FailedAttempts { get; set; }
        public System.DateTime LastFailedAttemptTime { get; set; }
        public System.DateTime NextAttempTime { get; set; }
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public int ProgressPercent {
            get {
                if (!IsProgress) {
                    // Outside progress, only completed actions count. For example, 2 processed and
                    // 2 pending give 100*200/(100*4) = 50.
                    return 100 * (fProcessedActions.Count * 100) / (100 * (fActions.Count + fProcessedActions.Count));
                }
                // The current action's percentage adds to the completed actions. For example, 40
                // percent with 1 processed and 2 pending gives 14000/300, which integer division
                // truncates to 46.
                return 100 * (fProgressPercent + fProcessedActions.Count * 100) / (100 * (fActions.Count + fProcessedActions.Count));
            }
            // The setter stores only the current action's percentage, which differs from the
            // combined value the getter returns. It signals a change only when that stored
            // percentage changes.
            set {
                int oldValue = fProgressPercent;
                fProgressPercent = value;
                if (oldValue != value) {
                    NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(ProgressPercent));
                }
            }
        }
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityAction Action {
            // Returns the head of the pending queue without removing it, and throws
            // NoActionDefined when the queue is empty.
            get {
                if (fActions.Count > 0) {
                    return fActions.First();
                }
                throw new NoActionDefined();
            }
            // Assigning does not replace the current action; it enqueues another pending action.
            // Action is signalled even when the head stays the same.
            set {
                fActions.Enqueue(value);
                UpdateActionIcon();
                NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(Action));
            }
        }
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public virtual string ActionDescription => BuildActionDescription();
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public virtual string ActionName => GetActionName();
        /// <summary>
        /// Set by UpdateActionIcon whenever an action is enqueued through Action.
        /// </summary>
        public IconInfo ActionIcon { get; protected set; }
        public System.Exception Error { get; set; }
        public string ErrorMessage { get; set; }
        public string WarningMessage { get; set; }
        public string StatusMessage => GetDisplayMessage();
        public string LocalPath { get; set; }
        public DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters.FileActivityItemParameters Parameters { get; set; }
        public System.Nullable<System.DateTime> StartTime { get; set; }
    }
}
