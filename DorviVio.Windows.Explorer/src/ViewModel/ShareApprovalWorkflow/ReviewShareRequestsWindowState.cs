/*
 * Holds the state for a window that reviews share approval requests. It fetches pending items from
 * a workflow SOAP handler on a background task and pairs each with a storage item built from its
 * site URL and path. It exposes commands that approve or reject the selected item. Approve and
 * reject both pack the action, item id and comments into a three-item list; the list handler sends
 * them to the SOAP handler and then reloads the items. Sort mode changes usually replace the
 * FilesSortMode instance, and the selection commands keep the selected-file flags current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Autofac;
using CommunityToolkit.Mvvm.Input;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Config;
using NLog;
using PostSharp.Patterns.Model;
using PropertyChanged;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class ReviewShareRequestsWindowState
    {
        #region properties        
        private static Logger Logger = LogManager.GetCurrentClassLogger();
        private ILifetimeScope _resolver;
        public bool IsLoading { get; set; }
        public bool IsNotLoading => !IsLoading;
        public FilesViewMode FilesViewMode { get; private set; }
        public FilesSortMode FilesSortMode { get; private set; }
        public ObservableCollection<ShareApprovalItemEx> ShareRequestItems { get; set; }
        public IList<object> SelectedFiles { get; set; }
        public object SelectedFile { get; set; }
        public bool IsListMode => FilesViewMode.Type == FilesViewModeType.List;
        public bool IsIconsMode => FilesViewMode.Type == FilesViewModeType.Icons;
        public bool IsOnline { get; set; }
        public bool IsAnyFileSelected { get; set; }
        public bool IsSingleFileSelected { get; set; }
        public ICommand SelectedFilesChangedCommand { get; protected set; }
        public ICommand SelectedFileChangedCommand { get; protected set; }
        public ICommand ChangeFilesSortModeCommand { get; private set; }
        public ICommand ApproveWorkflowCommand { get; private set; }
        public ICommand RejectWorkflowCommand { get; private set; }
        public ICommand ApproveRejectWorkflowCommand { get; private set; }
        private WorkflowsSoapHandler _workflowsSoapHandler;
        private IView View;
        protected IMainWindowState ParentViewModel;
        #endregion


        /// <summary>
        /// Loading starts here, but LoadShareApprovalItems gives control back at its first await,
        /// so the constructor returns before the items arrive.
        /// </summary>
        public ReviewShareRequestsWindowState(IView view
            , ILifetimeScope resolver
            , IMainWindowState parentViewModel
            , WorkflowsSoapHandler workflowSoapHandler)
        {
            _resolver = resolver;
            _workflowsSoapHandler = workflowSoapHandler;
            ParentViewModel = parentViewModel;
            View = view;

            SelectedFiles = new List<object>();
            FilesViewMode = FilesViewMode.ListMode;
            FilesSortMode = new FilesSortMode();
            SelectedFilesChangedCommand = new DelegateCommand(SelectedFilesChangedExecute);
            SelectedFileChangedCommand = new DelegateCommand(SelectedFileChanged);
            ChangeFilesSortModeCommand = new DelegateCommand(ChangeFilesSortMode);
            ApproveRejectWorkflowCommand = new RelayCommand<IList<object>>(ApproveRejectWorkflowCommandExecute);
            ApproveWorkflowCommand = new DelegateCommand(ApproveWorkflowCommandExecute);
            RejectWorkflowCommand = new DelegateCommand(RejectWorkflowCommandExecute);
            LoadShareApprovalItems();
        }


        private void RejectWorkflowCommandExecute(object param)
        {
            var action = UpdateWorkflowItemAction.Reject;
            var oSelectItem = SelectedFile as ShareApprovalItemEx;
            // The message goes to the dialog's string constructor parameter, which Autofac matches
            // by type through TypedParameter. The variable is later reused to hold the user's
            // comments.
            var sResultInfo = $"You comment will be sent to {oSelectItem.UserFullName}";
            var dialog = _resolver.Resolve<RejectShareWindow>(new TypedParameter(typeof(string), sResultInfo));
            dialog.Owner = View.Window;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var dialogResult = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, so a cancel (false) or a null result sends
            // nothing to the server.
            if (dialogResult == true)
            {
                sResultInfo = dialog.ViewModel.Comments;
                ApproveRejectWorkflowCommandExecute(action, oSelectItem.ShareApprovalItem.Id, sResultInfo);
            }
        }
        private void ApproveWorkflowCommandExecute(object param)
        {
            var action = UpdateWorkflowItemAction.Approve;
            var oSelectItem = SelectedFile as ShareApprovalItemEx;
            // An approval carries no comments, so null goes in the comments slot.
            string sResultInfo = null;
            ApproveRejectWorkflowCommandExecute(action, oSelectItem.ShareApprovalItem.Id, sResultInfo);
        }
        /// <summary>
        /// Builds the same list layout that ApproveRejectWorkflowCommand receives from the view, so
        /// both paths share one handler.
        /// </summary>
        private void ApproveRejectWorkflowCommandExecute(UpdateWorkflowItemAction action, int workflowId,string comments)
        {
            List<object> parameters = new List<object>
            {
                action,
                workflowId,
                comments
            };
            ApproveRejectWorkflowCommandExecute(parameters);
        }

        /// <summary>
        /// Expects the list in this order: action, workflow id, comments. A null list or one with
        /// fewer than three entries is ignored, though IsLoading is still set and then cleared.
        /// Entries of the wrong type raise InvalidCastException from the casts below.
        /// </summary>
        private void ApproveRejectWorkflowCommandExecute(IList<object> parameters)
        {
            IsLoading = true;
            try
            {
                if (parameters != null && parameters.Count >= 3)
                {
                    var action = (UpdateWorkflowItemAction)parameters[0];
                    var workflowId = (int)parameters[1];
                    var comments = (string)parameters[2];
                    _workflowsSoapHandler.ApproveRejectWorkflowItem(workflowId, action, comments);
                    LoadShareApprovalItems();
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it. On the thread pool it checks every 500
        /// ms until the app reports it is initialized, and only then asks the SOAP handler for the
        /// items.
        /// </summary>
        private async void LoadShareApprovalItems()
        {
            List<ShareApprovalItemEx> oShareApprovalItemEx = new List<ShareApprovalItemEx>();
            try
            {
                IsLoading = true;
                var items = await Task.Run(() =>
                {
                    while (!App.Instance.IsInitialized)  
                    {
                        Task.Delay(500).Wait();
                    }
                    return _workflowsSoapHandler.GetShareApprovalItems();
                });
                // After the await, this loop runs on the context that called the method, which is
                // the UI thread when the method starts there.
                foreach (ShareApprovalItem oShareApprovalItem in items)
                {
                    var oSiteInfo = SettingsBase<Configuration>.Instance.GetSiteByName(oShareApprovalItem.DriveInfo.Name);
                    // Only the first entry of Items is used for each request. Its Name is appended
                    // directly to the site URL with no separator added, so for a URL "X" and a
                    // name "/Y" the path becomes "X/Y".
                    string relateRealFilePath = ((WorkflowApprovalDriveItem)oShareApprovalItem.Items[0]).Name;
                    var oStorageItem = LoadContentHelper.BuildStorageItem(oSiteInfo.Url + relateRealFilePath, ((WorkflowApprovalDriveItem)oShareApprovalItem.Items[0]).IsFolder, true, false);
                    oShareApprovalItemEx.Add(new ShareApprovalItemEx(oShareApprovalItem, oStorageItem));
                }
                // ShareRequestItems is assigned only once every item has been built. If any item
                // throws, the exception is logged and the previous collection stays in place.
                ShareRequestItems = new ObservableCollection<ShareApprovalItemEx>(oShareApprovalItemEx);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to load share approval items.");
            }
            finally
            {
                IsLoading = false;
            }
            // This runs after both success and failure. It assigns a copy of the current sort
            // settings rather than changing the old instance, so bindings on FilesSortMode receive
            // a new value.
            this.FilesSortMode = new FilesSortMode()
            {
                Type = FilesSortMode.Type,
                SortDirection = FilesSortMode.SortDirection
            };
        }


        protected virtual void SelectedFileChanged(object oSelectedItem)
        {
            SelectedFile = oSelectedItem as ShareApprovalItemEx;
        }


        /// <summary>
        /// Stays true only while a selection change is being applied. It is protected so subclasses
        /// can read it.
        /// </summary>
        protected bool isSelectedFilesChangedProcessing;
        protected virtual void SelectedFilesChangedExecute(object oSelectedItems)
        {
            try
            {
                isSelectedFilesChangedProcessing = true;
                var list = oSelectedItems as IList<object>;
                // A parameter that is not an IList<object> leaves the current selection unchanged.
                // The finally block still resets the flag.
                if (list == null) return;
                SelectedFiles = list;
                // Cast throws if any selected element is not a ShareApprovalItemEx. For two
                // selected rows, IsAnyFileSelected is true and IsSingleFileSelected is false.
                var oItem = list.Cast<ShareApprovalItemEx>();
                IsAnyFileSelected = oItem.Count() > 0;
                IsSingleFileSelected = oItem.Count() == 1;
            }
            finally
            {
                isSelectedFilesChangedProcessing = false;
            }
        }

        /// <summary>
        /// Accepts either a sort type or a sort direction. Each branch keeps the other half of the
        /// current mode, and any other value is ignored.
        /// </summary>
        private void ChangeFilesSortMode(object modeValue)
        {
            if (modeValue is FilesSortModeType)
            {
                this.FilesSortMode = new FilesSortMode()
                {
                    Type = (FilesSortModeType)modeValue,
                    SortDirection = FilesSortMode.SortDirection
                };
            }
            else if (modeValue is ListSortDirection)
            {
                this.FilesSortMode = new FilesSortMode()
                {
                    Type = FilesSortMode.Type,
                    SortDirection = (ListSortDirection)modeValue
                };
            }
        }

        /// <summary>
        /// Only the "Title" column maps to a sort type, ByName. Other columns keep the current
        /// type. The direction is set in every case, including null, and the existing FilesSortMode
        /// is changed in place rather than replaced.
        /// </summary>
        public void SortingModeChangedCallback(String sortMemberPath, ListSortDirection? sortDirection)
        {
            if (!string.IsNullOrEmpty(sortMemberPath) && "Title".Equals(sortMemberPath))
            {
                FilesSortMode.Type = FilesSortModeType.ByName;
            }
            this.FilesSortMode.SortDirection = sortDirection;
        }

        /// <summary>
        /// Replaces the command the constructor created. Bindings that read
        /// SelectedFilesChangedCommand afterwards use the new command instead of
        /// SelectedFilesChangedExecute.
        /// </summary>
        public void SetSelectedFilesChangedCommand(ICommand selectedFilesChangedCommand)
        {
            this.SelectedFilesChangedCommand = selectedFilesChangedCommand;
        }

    }

}
