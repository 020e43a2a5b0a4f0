/*
 * Holds the state for a window that lists partially uploaded files in one storage and lets the
 * user cancel chosen uploads. The constructor wraps each given upload record for display and wires
 * two commands. The selection command stores the selected items and derives the all-selected flag.
 * The cancel command runs the cancellation inside a non-cancellable progress window, then sets
 * CloseTrigger. The cancellation first drops matching upload items from the local file activity
 * queue, then asks the storage SOAP service to cancel each upload by Id.
 */
using CommunityToolkit.Mvvm.Messaging;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using GalsaRio.Common.Wpf.Utils;
using NLog;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.TempFiles
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class TempFilesWindowState : IWaitableViewModel, ICancelableViewModel
    {
        #region  Fields

        private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Taken from the application instance when the object is built, so queue removals act on
        /// that shared handler.
        /// </summary>
        FileActivityHandler _fileActivityHandler = App.Instance.FileActivityHandler;

        #endregion

        #region Constructor 

        /// <summary>
        /// Each record is wrapped in PartialUploadFileInfoEx before it is added, keeping the order
        /// of the given list.
        /// </summary>
        public TempFilesWindowState(IView view, List<Common.EsStorage.PartialUploadFileInfo> partialUploadFileInfos, string storageName) 
        {
            View = view;
            StorageName = storageName;
            partialUploadFileInfos.ForEach(f =>
            {
                TempFiles.Add(new PartialUploadFileInfoEx(f));
            });
            SelectedFilesChanged = new DelegateCommand(SelectedFilesChangedExecute);
            CancelPartialUploadCommand = new DelegateCommand(CancelUpload);
            isAllFilesSelected = false;
        }

        #endregion

        #region Properties

        [SafeForDependencyAnalysis]
        System.Nullable<bool> isAllFilesSelected = false;

        string StorageName { get; set; }
        public ObservableCollection<PartialUploadFileInfoEx> TempFiles { get; } = new ObservableCollection<PartialUploadFileInfoEx>();
        public IList<object> SelectedFiles { get; set; }
        public ICommand SelectedFilesChanged { get; private set; }
        public ICommand CancelPartialUploadCommand { get; private set; }
        /// <summary>
        /// Setting null stores true, so reading this property never returns null once it has been
        /// set.
        /// </summary>
        public System.Nullable<bool> IsAllFilesSelected
        {
            get => isAllFilesSelected;
            set
            {
                if (value == null)
                {
                    isAllFilesSelected = true;
                    return;
                }
                isAllFilesSelected = value;
            }
        }

        public IView View { get; private set; }
        public bool CloseTrigger { get; set; } = false;
        public bool IsLoadingFiles { get; set; } = false;

        #endregion

        #region Methods

        /// <summary>
        /// Ignores any argument that is not an IList&lt;object&gt;. SelectedFiles is assigned that
        /// same list before the check, so the counts match: three selected items give true and an
        /// empty selection gives false.
        /// </summary>
        private void SelectedFilesChangedExecute(object oSelectedItems)
        {
            if (oSelectedItems is IList<object> selectedItems)
            {
                SelectedFiles = (IList<object>)oSelectedItems;

                IsAllFilesSelected = selectedItems.Count > 0 && selectedItems.Count == SelectedFiles.Count
                    ? (bool?)true
                    : (selectedItems.Count == 0 ? (bool?)false : null);
            }
        }

        /// <summary>
        /// Does nothing when no files are selected. Otherwise CloseTrigger is set after the task
        /// ends, whether or not it failed.
        /// </summary>
        private async void CancelUpload(object obj)
        {
            ProgressWindow progressWindow = new ProgressWindow();
            progressWindow.SetProgressMode(true);
            progressWindow.SetCancellable(false);
            progressWindow.Owner = View.Window;
            if (SelectedFiles != null && SelectedFiles.Count > 0)
            {
                // Cast throws if an item is not a PartialUploadFileInfo.
                List<Common.EsStorage.PartialUploadFileInfo> su = SelectedFiles.Cast<Common.EsStorage.PartialUploadFileInfo>().ToList();

                // The list travels as the task parameter and reaches CancelPartialUpload as its
                // parameter argument.
                var result = await progressWindow.StartProgressTask("Cancel uploading...", System.Windows.Application.Current.Dispatcher, su, null, CancelPartialUpload, null);
                // A null result, as for an empty list, shows no message.
                if(result != null && !result.IsSuccess) View.ShowMessageBox(result.ErrorMessage);
                CloseTrigger = true;
            }
        }

        /// <summary>
        /// Queue removal for every file finishes before any service call is made.
        /// </summary>
        private Common.SoapResults.SoapResult CancelPartialUpload(ProgressWindow wnd, System.Threading.CancellationToken ct, object parameter)
        {
            var draftUploads = parameter as IEnumerable<Common.EsStorage.PartialUploadFileInfo>;
            foreach (Common.EsStorage.PartialUploadFileInfo file in draftUploads)
            {
                // Matches only Upload actions whose item URL equals the file path, and takes the
                // first match.
                var inProcessFileActivityItems = _fileActivityHandler.QueueItems.FirstOrDefault(i => file.Path.Equals(i.StorageItem?.FileUrl) && i.Action == FileActivityAction.Upload);
                _fileActivityHandler.RemoveFromQueue(inProcessFileActivityItems, true);
            }
            Common.SoapResults.SoapResult result = null;
            Common.SoapResults.SoapResult firstFailure = null;
            // Runs after all local queue removals. Each iteration replaces result, and the first
            // failed outcome is kept so the returned value reports it if any file failed.
            foreach (Common.EsStorage.PartialUploadFileInfo file in draftUploads)
            {
                try
                {
                    // Cancels by the upload Id within the storage named when the window was
                    // created.
                    result = StorageSoapHandler.Instance.CancelPartialUpload(file.Id, StorageName);
                }
                catch (Common.Exceptions.SoapHandlerException sex)
                {
                    // Service errors keep their own code, message and details, so the loop goes on
                    // with the next file.
                    result = new Common.SoapResults.SoapResult
                    {
                        ErrorCode = sex.ErrorCode,
                        ErrorMessage = sex.ErrorMessage,
                        ErrorDetails = sex.ErrorDetails
                    };
                }
                catch (Exception ex)
                {
                    // Any other exception becomes a failure with code -10000 and the stack trace
                    // as details.
                    result = new Common.SoapResults.SoapResult
                    {
                        ErrorCode = -10000,
                        ErrorMessage = Common.Utils.ExceptionUtil.GetExceptionMessage(ex),
                        ErrorDetails = ex.StackTrace
                    };
                }
                if (firstFailure == null && result != null && !result.IsSuccess) firstFailure = result;
            }
            // With no failures this returns the last file's result, and null if the list was
            // empty.
            return firstFailure ?? result;
        }
        /// <summary>
        /// Always allows cancelling.
        /// </summary>
        public bool IsCanCancel()
        {
            return true;
        }

        #endregion
    }
}
