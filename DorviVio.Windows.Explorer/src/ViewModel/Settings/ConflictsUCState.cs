/*
 * Backs a settings view that lists the file conflicts stored in the downloads database and lets
 * the user choose, for each file, to take the server copy, keep the local copy or keep both. The
 * list is built from the database on construction. Database change messages then keep it current:
 * they are applied on the UI dispatcher and matched to items by relative name. Resolve turns each
 * chosen item into a queue entry and deletes its conflict row, while Cancel, after confirmation,
 * rebuilds the list. The messenger registration made in the constructor lasts until the unloaded
 * command runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Helpers;
using DorviVio.Windows.LocalStore.Messaging;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Services;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    [Log]
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class ConflictsUCState
    {
        static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public ObservableCollection<ConflictItem> ConflictItems { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand ResolveCommand { get; private set; }
        public ICommand UnloadedCommand { get; private set; }

        private IView view;

        private UploadQueueService uploadQueueService;

        /// <summary>
        /// Computed on each read, so automatic notification is switched off here; every place that
        /// changes items or choices signals it by hand instead.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsAnyFieldsChanged { get { return ConflictItems.Where(c => c.IsKeepBoth || c.IsKeepLocalCopy || c.IsTakeServerCopy).Count () > 0; }}

        private void Initialize()
        {
            // A new collection replaces the old one, so any choices the user had made are dropped.
            ConflictItems = new ObservableCollection<ConflictItem>();
            DownloadsDbContext dFiles = DbContextHelper.Instance.DownloadsDb;
            foreach (FilesConflict cFile in dFiles.Conflicts)
            {
                AddConflictFile(dFiles, cFile, true);
            }
            NotifyPropertyChangedServices.SignalPropertyChanged(this, "IsAnyFieldsChanged");
        }

        private void AddConflictFile(DownloadsDbContext dFiles, FilesConflict cFile, bool isNew)
        {
            // Items are keyed by the conflict's Name (the relative path), so a message for a file
            // already listed updates that item instead of adding a duplicate.
            var ci = ConflictItems.FirstOrDefault(c => c.ConflictFile.Name == cFile.Name);
            if (ci == null)
            {
                ci = new ConflictItem
                {
                    FileName = cFile.FileName,
                    FileUrl = cFile.FileURL,
                    RelativePath = cFile.Name,
                    ConflictFile = cFile,

                    StorageItem = new FileItem(cFile.FileName)
                };
                ConflictItems.Add(ci);
            }
            else
            {
                // The existing item keeps its user choices; only its conflict record is swapped
                // and its timestamp bindings are told to refresh.
                ci.ConflictFile = cFile;
                NotifyPropertyChangedServices.SignalPropertyChanged(ci, "LocalLMT");
                NotifyPropertyChangedServices.SignalPropertyChanged(ci, "RemoveLMT");
            }



            // The conflict record's server timestamps, size and checkout fields are overwritten
            // from the download record of the same name, if one exists.
            var dFile = dFiles.FindOneFileByName(cFile.Name);
            if (dFile != null)
            {
                if (dFile.ServerLMT != cFile.ServerLMT) cFile.ServerLMT = dFile.ServerLMT;
                if (dFile.ServerCreationTime != cFile.ServerCreationTime) cFile.ServerCreationTime = dFile.ServerCreationTime;
                if (dFile.ServerSize != cFile.ServerSize) cFile.ServerSize = dFile.ServerSize;
                cFile.CheckedOutBy = dFile.CheckedOutBy;
                cFile.CheckedOutLock = dFile.CheckedOutLock;
            }
            ((System.ComponentModel.INotifyPropertyChanged)ci).PropertyChanged += ConflictItem_PropertyChanged;
        }

        private void Unloaded(Object parameter)
        {
            // Ends the registration made in the constructor, so a closed view no longer reacts to
            // conflict changes.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<DbItemMessage<FilesConflict>>(this, DownloadsDbContext.TAG, ConflictFileChangedMessageHandler);
        }

        private void ConflictFileChangedMessageHandler(DbItemMessage<FilesConflict> message)
        {
            // Messages are applied through the UI dispatcher because the bound collection must
            // change on the UI thread; Added and Updated both go through the add path, which
            // updates when the name is already present.
            if (message.Change == DbItemChange.Deleted)
            {
                Application.Current.Dispatcher.InvokeAsync(() => ConflictFileRemoved(message.Item));
            }
            else
            {
                Application.Current.Dispatcher.InvokeAsync(() => ConflictFileAdded(message.Item, (message.Change == DbItemChange.Added)));
            }
        }

        private void ConflictFileAdded(FilesConflict conflictFile, bool isNew)
        {
            AddConflictFile(DbContextHelper.Instance.DownloadsDb,  conflictFile, isNew);
            NotifyPropertyChangedServices.SignalPropertyChanged(this, "IsAnyFieldsChanged");
        }
        private void ConflictFileRemoved(FilesConflict conflictFile)
        {
            // A removal for a name that is not listed changes nothing and raises no signal.
            var ci = ConflictItems.FirstOrDefault(c => c.ConflictFile.Name == conflictFile.Name);
            if (ci != null)
            {
                ConflictItems.Remove(ci);
                NotifyPropertyChangedServices.SignalPropertyChanged(this, "IsAnyFieldsChanged");
            }
        }

        private void ConflictItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the three choice flags feed IsAnyFieldsChanged, so other property changes are
            // ignored.
            if ("IsKeepBoth".Equals(e.PropertyName) || "IsKeepLocalCopy".Equals(e.PropertyName) || "IsTakeServerCopy".Equals(e.PropertyName))
            {
                NotifyPropertyChangedServices.SignalPropertyChanged(this, "IsAnyFieldsChanged");
            }
        }

        private void Cancel(Object parameter)
        {
            // No is the default button; only Yes reloads the list from the database.
            if (view.ShowMessageBox("Are you sure?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Initialize();
            }
        }

        /// <summary>
        /// Each chosen item becomes the queue entry the shell extension's choice makes
        /// (ShellExMessageHandler.ConflictResolve): its conflict row is removed, which tells the
        /// conflict count, and the sync's queue downloads the server copy or uploads the local one
        /// (it has no task for keep both, whose entry it logs and drops).
        /// </summary>
        private void Resolve(Object parameter)
        {
            // The loop works on a fixed copy, so removals reported back through the messenger
            // cannot alter what is being enumerated.
            var items = ConflictItems.Where(c => c.IsKeepBoth || c.IsKeepLocalCopy || c.IsTakeServerCopy).ToList();
            DownloadsDbContext dFiles = DbContextHelper.Instance.DownloadsDb;
            foreach (var item in items)
            {
                // Choices are checked in order: take server copy, then keep local copy, and
                // otherwise keep both. An item with both take-server and keep-local set is
                // therefore downloaded.
                var file = new Files(item.ConflictFile)
                {
                    Action = (int)(item.IsTakeServerCopy ? QueueProcessAction.DOWNLOAD : item.IsKeepLocalCopy ? QueueProcessAction.UPLOAD : QueueProcessAction.UPLOADAREXECUTED),
                    FileAction = item.IsTakeServerCopy ? QueueFileAction.DOWNLOAD_CONFLICT : item.IsKeepLocalCopy ? QueueFileAction.UPLOAD_CONFLICT : QueueFileAction.AREAEXECUTED_CONFLICT,
                    EventSource = (int)FileEventSourceType.USER_ACTION
                };
                // The conflict row is removed before the entry is queued.
                dFiles.RemoveConflictFile(file.Name);
                uploadQueueService.EnqueueUploadItems(new List<ESFiles> { file }, null);
            }
        }

        /// <summary>
        /// The view is used only for the Cancel confirmation, and the queue service receives the
        /// resolved entries.
        /// </summary>
        public ConflictsUCState(IView view, UploadQueueService uploadQueueService)
        {
            this.view = view;
            this.uploadQueueService = uploadQueueService;

            ConflictItems = new ObservableCollection<ConflictItem>();
            CancelCommand = new Telerik.Windows.Controls.DelegateCommand(Cancel);
            ResolveCommand = new Telerik.Windows.Controls.DelegateCommand(Resolve);
            UnloadedCommand = new Telerik.Windows.Controls.DelegateCommand(Unloaded);

            // Registration comes before the initial load. A change that arrives during the load is
            // applied later on the dispatcher, and the match by name keeps it from duplicating a
            // listed file.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<DbItemMessage<FilesConflict>>(this, DownloadsDbContext.TAG, ConflictFileChangedMessageHandler);

            Initialize();
        }
    }
}
