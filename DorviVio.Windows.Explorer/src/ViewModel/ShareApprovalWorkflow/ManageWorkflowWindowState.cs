/*
 * Holds the state behind a window that lists workflow items. On construction it fetches the
 * workflows through the SOAP handler on a background task, wraps each one with a storage item
 * built from its file URL, and exposes the result as an observable collection. Selection commands
 * keep SelectedFiles and the any, single and all-or-partial flags in step, and the delete command
 * removes the selected workflows by id and then reloads the list. The class attributes supply
 * change notification for the plain setters.
 */
using Autofac;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Commands.Workflows;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DorviVio.Windows.Explorer.ViewModel.Main;
namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class ManageWorkflowWindowState
    {
        private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private ILifetimeScope _resolver;
        private WorkflowsSoapHandler _workflowsSoapHandler;
        private IView View;
        /// <summary>
        /// Tri-state selection value: true means every item is selected, false means none, and null
        /// means only some. It starts as false.
        /// </summary>
        private bool? isAllFilesAndFoldersSelected = false;
        /// <summary>
        /// Set to true only while SelectedFilesChangedExecute runs. This lets the
        /// IsAllFilesAndFoldersSelected setter tell a null that means a partial selection apart
        /// from a null sent by the UI.
        /// </summary>
        protected bool isSelectedFilesChangedProcessing;
        private bool _isLoading;
        private FilesViewMode _filesViewMode;
        private FilesSortMode _filesSortMode;
        private ObservableCollection<WorkflowItemEx> _workflowItems;
        private IList<object> _selectedFiles;
        private object _selectedFile;
        private bool _isOnline;
        private bool _isAnyFileSelected;
        private bool _isSingleFileSelected;
        private ICommand _selectedFilesChangedCommand;
        private ICommand _selectedFileChangedCommand;
        private ICommand _changeFilesSortModeCommand;
        private ICommand _editWorkflowCommand;
        private ICommand _deleteWorkflowsCommand;
        protected IMainWindowState ParentViewModel;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
            }
        }
        public bool IsNotLoading => !IsLoading;
        public FilesViewMode FilesViewMode
        {
            get { return _filesViewMode; }
            private set
            {
                _filesViewMode = value;
            }
        }
        public FilesSortMode FilesSortMode
        {
            get { return _filesSortMode; }
            private set
            {
                _filesSortMode = value;
            }
        }
        public ObservableCollection<WorkflowItemEx> WorkflowItems
        {
            get { return _workflowItems; }
            set
            {
                _workflowItems = value;
            }
        }
        public IList<object> SelectedFiles
        {
            get { return _selectedFiles; }
            set
            {
                _selectedFiles = value;
            }
        }
        public object SelectedFile
        {
            get => _selectedFile;
            set
            {
                _selectedFile = value;
            }
        }
        public bool IsListMode => FilesViewMode.Type == FilesViewModeType.List;
        public bool IsIconsMode => FilesViewMode.Type == FilesViewModeType.Icons;
        public bool IsOnline
        {
            get => _isOnline;
            set
            {
                _isOnline = value;
            }
        }

        public bool IsAnyFileSelected
        {
            get => _isAnyFileSelected;
            set
            {
                _isAnyFileSelected = value;
            }
        }

        public bool IsSingleFileSelected
        {
            get => _isSingleFileSelected;
            set
            {
                _isSingleFileSelected = value;
            }
        }

        public bool? IsAllFilesAndFoldersSelected
        {
            get => isAllFilesAndFoldersSelected;
            [Log]
            set
            {
                // Logs the previous value and the processing flag before the new value is applied.
                Logger.Info("isAllFilesAndFoldersSelected: {0}, isSelectedFilesChangedProcessing: {1}", isAllFilesAndFoldersSelected, isSelectedFilesChangedProcessing);

                // A null that arrives outside selection processing is stored as true. An
                // indeterminate toggle from the UI therefore reads as "all selected", while a null
                // computed by the selection handler is kept as "partial".
                if (!value.HasValue && !isSelectedFilesChangedProcessing)
                {
                    isAllFilesAndFoldersSelected = true;
                }
                else
                {
                    isAllFilesAndFoldersSelected = value;
                }
            }
        }

        public ICommand SelectedFilesChangedCommand
        {
            get { return _selectedFilesChangedCommand; }
            protected set
            {
                _selectedFilesChangedCommand = value;
            }
        }
        public ICommand SelectedFileChangedCommand
        {
            get { return _selectedFileChangedCommand; }
            protected set
            {
                _selectedFileChangedCommand = value;
            }
        }
        public ICommand ChangeFilesSortModeCommand
        {
            get { return _changeFilesSortModeCommand; }
            private set
            {
                _changeFilesSortModeCommand = value;
            }
        }
        public ICommand EditWorkflowCommand
        {
            get { return _editWorkflowCommand; }
            private set
            {
                _editWorkflowCommand = value;
            }
        }
        public ICommand DeleteWorkflowsCommand
        {
            get { return _deleteWorkflowsCommand; }
            private set
            {
                _deleteWorkflowsCommand = value;
            }
        }
        public ManageWorkflowWindowState(IView view, ILifetimeScope resolver, IMainWindowState parentViewModel,
            WorkflowsSoapHandler workflowSoapHandler)
        {
            _resolver = resolver;
            _workflowsSoapHandler = workflowSoapHandler;
            this.ParentViewModel = parentViewModel;
            this.View = view;

            // SelectedFiles starts as an empty list, so deleting before any selection sends an
            // empty id array instead of failing on null.
            SelectedFiles = new List<object>();
            FilesViewMode = FilesViewMode.ListMode;
            FilesSortMode = new FilesSortMode();

            SelectedFilesChangedCommand = new DelegateCommand(SelectedFilesChangedExecute);
            SelectedFileChangedCommand = new DelegateCommand(SelectedFileChanged);
            ChangeFilesSortModeCommand = new DelegateCommand(ChangeFilesSortMode);

            // The edit command comes from the Autofac scope, with this view passed as a
            // TypedParameter to fill the command's IView dependency.
            EditWorkflowCommand = _resolver.Resolve<ShowCreateWorkflowCommand>(new TypedParameter(typeof(IView), View));
            DeleteWorkflowsCommand = new DelegateCommand(DeleteWorkflowsCommandExecute);

            // LoadWorkflowItems is async void and is not awaited. The constructor returns before
            // the items arrive, and WorkflowItems stays null until the first load assigns it.
            LoadWorkflowItems();
        }

        private void DeleteWorkflowsCommandExecute(object obj)
        {
            IsLoading = true;
            try
            {
                // Each selected element is cast with 'as' to WorkflowItemEx to read its
                // WorkflowId. The selection is expected to contain only items from WorkflowItems.
                var ids = SelectedFiles.Select(w => (w as WorkflowItemEx).WorkflowItem.WorkflowId).ToArray();

                _workflowsSoapHandler.DeleteWorkflows(ids);
                // LoadWorkflowItems returns at its first await. The finally below therefore runs
                // before the reloaded list has been assigned.
                LoadWorkflowItems();
            }
            finally
            {
                IsLoading = false;
            }

        }

        private List<WorkflowItemInfo> GetWorkflowData()
        {
            // Polls every 500 ms until the application reports that it is initialized. This runs
            // inside Task.Run, so the wait blocks a pool thread and not the caller.
            while (!App.Instance.IsInitialized)
                Task.Delay(500).Wait();

            return _workflowsSoapHandler.GetWorkflowItems();
        }

        private async void LoadWorkflowItems()
        {
            // Items are collected into a plain list first. WorkflowItems is then replaced in one
            // assignment rather than filled item by item.
            List<WorkflowItemEx> workflowItems = new List<WorkflowItemEx>();
            IsLoading = true;
            try
            {
                var workflowDataItems = await Task.Run(GetWorkflowData);

                foreach (var workflowDataItem in workflowDataItems)
                {
                    StorageItem storageItem = LoadContentHelper.BuildStorageItem(workflowDataItem.fileUrl, workflowDataItem.isDirectory, true);
                    workflowItems.Add(new WorkflowItemEx(workflowDataItem, storageItem));

                }
                WorkflowItems = new ObservableCollection<WorkflowItemEx>(workflowItems);
            }
            finally
            {
                IsLoading = false;
            }
            // Reassigns FilesSortMode as a copy with the same type and direction once loading is
            // done. This sits outside the finally, so it happens only when the load completes
            // without an exception.
            FilesSortMode = new FilesSortMode { Type = FilesSortMode.Type, SortDirection = FilesSortMode.SortDirection };
        }

        [Log]
        protected virtual void SelectedFileChanged(object oSelectedItem)
        {
            // Any argument that is not a WorkflowItemEx becomes null, which clears SelectedFile.
            SelectedFile = oSelectedItem as WorkflowItemEx;
        }

        [Log]
        protected virtual void SelectedFilesChangedExecute(object oSelectedItems)
        {
            // The flag is raised before any work and cleared in the finally, so it is reset even
            // on the early return or an exception.
            isSelectedFilesChangedProcessing = true;
            try
            {
                IList<object> oCastedSelectedItems = oSelectedItems as IList<object>;
                // An argument that is not an IList<object> leaves the selection and all flags
                // unchanged.
                if (oCastedSelectedItems == null) return;
                SelectedFiles = oCastedSelectedItems;
                // Cast is lazy, so an element of another type throws at the Count calls below.
                // Each Count call enumerates the list again.
                IEnumerable<WorkflowItemEx> oSelectedFoldersAndFiles = oCastedSelectedItems.Cast<WorkflowItemEx>();
                IsAnyFileSelected = oSelectedFoldersAndFiles.Count() > 0;
                IsSingleFileSelected = oSelectedFoldersAndFiles.Count() == 1;
                // Example with 3 workflow items: 3 selected gives true, 0 selected gives false, 1
                // selected gives null (partial). With 0 items and 0 selected the result is false.
                IsAllFilesAndFoldersSelected = (oCastedSelectedItems.Count > 0 && oCastedSelectedItems.Count == WorkflowItems.Count)
                    ? true
                        : (oCastedSelectedItems.Count == 0 ? false : (bool?)null);
            }
            finally { isSelectedFilesChangedProcessing = false; }
        }

        /// <summary>
        /// Accepts either a FilesSortModeType, which changes the sort key and keeps the direction,
        /// or a ListSortDirection, which changes the direction and keeps the key. Any other
        /// argument is ignored. In both cases a new instance is assigned instead of editing the
        /// current one.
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

        /// <summary>
        /// Called with the grid's sort member path and direction, and it edits the current
        /// FilesSortMode in place. Only the path "Title" maps to ByName; any other path keeps the
        /// existing Type. The direction is always overwritten, even when it is null.
        /// </summary>
        public void SortingModeChangedCallback(string sortMemberPath, ListSortDirection? sortDirection)
        {
            if (!string.IsNullOrEmpty(sortMemberPath) && "Title".Equals(sortMemberPath))
            {
                FilesSortMode.Type = FilesSortModeType.ByName;
            }
            FilesSortMode.SortDirection = sortDirection;
        }

        /// <summary>
        /// Lets the caller swap in its own selection-changed command. Once replaced,
        /// SelectedFilesChangedExecute no longer runs through this property, so the selection flags
        /// are not updated by it.
        /// </summary>
        public void SetSelectedFilesChangedCommand(ICommand selectedFilesChangedCommand)
        {
            SelectedFilesChangedCommand = selectedFilesChangedCommand;
        }
    }
}
