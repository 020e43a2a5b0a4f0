/*
 * Runs when an opened storage file is closed and decides which follow-up action the same activity
 * item should take. If the file was modified or was checked out, it first asks the server for the
 * file's info to learn the current check-out owner and whether the server copy differs from the
 * local record. Any SOAP error there is taken to mean the file no longer exists. For a modified
 * file that still exists, it prompts on the dispatcher thread, either to save a copy or to
 * overwrite. Choosing a copy renames the item and its opened-file record. Unless the user declines
 * every option, it then rewrites Item.Action and, where needed, Item.Parameters for the save or
 * undo-checkout that follows.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;

namespace DorviVio.Windows.Explorer.Tasks
{
    using Resources;
    using DorviVio.Windows.Common.Services;
    using ViewModel.FileActivity.Parameters;

    class CloseStorageFileTask : FileActivityTask
    {
        private IApplication _application;
        private Dispatcher _dispatcher;
        private IDbContextHelper _dbContextHelper;
        private IDriveFilesApi _driveFilesApi;
        private DownloadsDbContext DownloadsDb { get => _dbContextHelper.DownloadsDb(); }

        public CloseStorageFileTask(FileActivityItem item, IApplication application, Dispatcher dispatcher, IDbContextHelper dbContextHelper, IDriveFilesApi driveFilesApi) : base(item)
        {
            _application = application;
            _dispatcher = dispatcher;
            _dbContextHelper = dbContextHelper;
            _driveFilesApi = driveFilesApi;
        }

        protected override void Process()
        {
            // When no CloseFileParameters are attached, a fresh instance is stored back on the
            // item so later steps and the item share one object.
            CloseFileParameters fsParams = Item.Parameters as CloseFileParameters;
            if (fsParams == null)
            {
                fsParams = new CloseFileParameters();
                Item.Parameters = fsParams;
            }

            StorageItem storageItem = Item.StorageItem;

            // The root item's title serves as the storage name for the GetFileInfo call.
            string root = ((StorageItem)storageItem.Root).Title;

            bool isSavedAs = fsParams.IsSavedAs;
            bool wasCheckedOut = fsParams.WasCheckedOut;
            bool isSynced = storageItem.IsSynced;

            bool isFileExist = true;
            bool isChangedOnServer = false;
            // Both start from the state recorded when the file was opened, so they stand unchanged
            // when the server is not queried.
            bool isCheckedOutNow = fsParams.WasCheckedOut;
            bool isCheckedOutByMe = fsParams.WasCheckedOut;
            string checkedOutBy = null;

            // An unmodified file that was not checked out needs no server check and no prompt.
            if (fsParams.IsModified || fsParams.WasCheckedOut)
            {
                // Every SOAP error is treated as the file being gone from the server: no prompts
                // follow and no check-in parameters are built. It always returns true, so
                // AggregateException.Handle absorbs these errors and they never propagate.
                Func<SoapHandlerException, bool> handleApiError = (ex) =>
                {
                    Logger.Warn(ex);
                    isFileExist = false;
                    isChangedOnServer = true;
                    isCheckedOutNow = false;
                    isCheckedOutByMe = false;
                    // don't cancel
                    return true;
                };

                try
                {
                    // check file's info for CheckedOut state and changes
                    ESFileInfo serverInfo = _driveFilesApi.GetFileInfo(root, storageItem.FileUrl).Result.Result;
                    // ServerTime is a Unix timestamp. It is converted to local time so it can be
                    // compared with the item's ServerModified.
                    DateTime serverModified = DateTimeUtil.DateTimeFromUnixTimestamp(serverInfo.ServerTime).ToLocalTime();
                    checkedOutBy = serverInfo.CheckOutBy;
                    isCheckedOutNow = !string.IsNullOrWhiteSpace(checkedOutBy);
                    // The current user is taken to hold the check-out when an owner is set and
                    // CheckedOutLock is false. An owner with the lock set means someone else holds
                    // it.
                    isCheckedOutByMe = isCheckedOutNow && !serverInfo.CheckedOutLock;
                    // A file checked out by the current user never counts as changed. Otherwise it
                    // is changed if either the time or the size differs: for example, equal times
                    // with sizes 1024 and 2048 give true.
                    isChangedOnServer = !isCheckedOutByMe && !(
                        serverModified.Equals(Item.StorageItem.ServerModified) && 
                            serverInfo.ServerSize == Item.StorageItem.ServerSize);
                }
                catch (SoapHandlerException shex)
                {
                    handleApiError(shex);
                }
                catch (AggregateException ex)
                {
                    ex.Handle((_ex) => _ex is SoapHandlerException shex && handleApiError(shex));
                }
            }

            bool isUploadAsCopy = false;
            bool isOverwrite = false;
            bool isCancel = false;

            // When the file is gone (isFileExist false), no prompt is shown and the save proceeds
            // as if the file were new.
            if (fsParams.IsModified && isFileExist)
            {
                // Send priority, as Invoke(Action) runs it; this overload Mono's WindowsBase has too.
                _dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                {
                    // The database context is fetched inside the dispatcher call, so the
                    // opened-file updates below run on that thread.
                    DownloadsDbContext dFiles = DownloadsDb;

                    IView view = null;
                    // With no main window one is created first; the call returns once view is set.
                    _application.DispatchToView(true, storageItem, (v) => { view = v; });

                    // When the closing application passed its window handle, the WinForms message
                    // box is owned by that window. Otherwise the view's own message box is used.
                    WinApi.WindowWrapper window = fsParams.WindowHandle != IntPtr.Zero ? new WinApi.WindowWrapper(fsParams.WindowHandle) : null;

                    // Someone else holds the check-out, so overwriting is not offered. The only
                    // choices are saving as a copy or losing the changes.
                    if (isCheckedOutNow && !isCheckedOutByMe)
                    {
                        // modal dialog to get 'save as' filename
                        string copyName = UploadStorageFileTask.FindFileCopyName(storageItem);
                        string message = $"This document is currently checked out by {checkedOutBy}. Do you want to save this document under a different name: '{copyName}' ?\nIf you click No, this file will be permanently deleted.";
                        if (window != null)
                        {
                            isUploadAsCopy = System.Windows.Forms.MessageBox.Show(window, message, MessageBoxEs.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
                        }
                        else
                        {
                            isUploadAsCopy = view.ShowMessageBox(message, MessageBoxEs.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes;
                        }

                        if (isUploadAsCopy)
                        {
                            OpenedFile openedFile = dFiles.FindOneOpenedFileByUrl(storageItem.FileUrl);
                            // Swaps the trailing title in the URL for the copy name, for example
                            // "a/b/x.txt" with title "x.txt" becomes "a/b/" + copyName. This
                            // relies on the URL ending with the title.
                            storageItem.FileUrl = storageItem.FileUrl.Substring(0, storageItem.FileUrl.Length - storageItem.Title.Length) + copyName;
                            storageItem.Title = copyName;
                            // With every flag reset, the copy is handled as a new file: no
                            // check-out action and no check-in parameters are built later.
                            isFileExist = false;
                            isChangedOnServer = false;
                            isCheckedOutNow = false;
                            isCheckedOutByMe = false;

                            // The opened-file record is pointed at the new URL so it keeps
                            // tracking the renamed file.
                            if (openedFile != null)
                            {
                                openedFile.FileUrl = storageItem.FileUrl;
                                dFiles.SaveChanges();
                            }
                        }
                        else
                        {
                            // Setting isCancel means Item.Action is left as it was on entry.
                            isCancel = true;
                        }
                    }
                    else if ((!isChangedOnServer && !isCheckedOutNow && (wasCheckedOut || (isSavedAs && !isSynced))) ||  // it's 'Save As' or new file
                            (isChangedOnServer))            // it's changed from server
                    {
                        string message = $"A file with the same name already exists, do you want to overwrite it - {storageItem.RelativePath} ?";
                        if (window != null)
                        {
                            isOverwrite = System.Windows.Forms.MessageBox.Show(window, message, MessageBoxEs.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
                        }
                        else
                        {
                            isOverwrite = view.ShowMessageBox(message, MessageBoxEs.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes;
                        }
                        // Declining the overwrite leads to a second prompt offering a copy under a
                        // new name.
                        if (!isOverwrite)
                        {
                            // modal dialog to get 'save as' filename
                            string copyName = UploadStorageFileTask.FindFileCopyName(storageItem);
                            message = $"Do you want to save this file as: '{copyName}' ?\nIf you click No, this file will be permanently deleted.";
                            if (window != null)
                            {
                                isUploadAsCopy = System.Windows.Forms.MessageBox.Show(window, message, MessageBoxEs.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
                            }
                            else
                            {
                                isUploadAsCopy = view.ShowMessageBox(message, MessageBoxEs.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes;
                            }
                            if (isUploadAsCopy)
                            {
                                OpenedFile openedFile = dFiles.FindOneOpenedFileByUrl(storageItem.FileUrl);
                                storageItem.FileUrl = storageItem.FileUrl.Substring(0, storageItem.FileUrl.Length - storageItem.Title.Length) + copyName;
                                storageItem.Title = copyName;
                                isFileExist = false;
                                isChangedOnServer = false;
                                isCheckedOutNow = false;
                                isCheckedOutByMe = false;

                                if (openedFile != null)
                                {
                                    openedFile.FileUrl = storageItem.FileUrl;
                                    dFiles.SaveChanges();
                                }
                            }
                            else
                            {
                                isCancel = true;
                            }
                        }
                    }
                }));
            }
            
            // When the user declined every option, the action and parameters are left untouched.
            if (!isCancel)
            {
                if (fsParams.IsModified)
                {
                    if (fsParams.WasCheckedOut && !fsParams.IsSavedAs && isFileExist && !isCheckedOutNow)
                    {
                        Item.Action = FileActivityAction.CheckOut;
                    }
                    // The delta save needs a synced item, an existing local file and delta support
                    // on the item, and any other case falls back to a plain Save. This assignment
                    // replaces whatever action was set just above.
                    if (isSynced && File.Exists(Item.LocalPath) && Item.StorageItem.IsDeltaSyncSupported)
                    {
                        Item.Action = FileActivityAction.SaveWithDelta;
                    }
                    else
                    {
                        Item.Action = FileActivityAction.Save;
                    }
                    Item.IsCanStartOffline = false;
                    // Check-in parameters are attached only for a file that was checked out and
                    // still exists. The notes name the associated application, and RetainCheckOut
                    // false releases the check-out after saving.
                    if (fsParams.WasCheckedOut && isFileExist)
                    {
                        Item.Parameters = new SaveFileParameters
                        {
                            CheckInParameters = new CheckInParameters
                            {
                                Notes = string.Format(LocaleStrings.Instance.StringCheckInFromFileOpen, fsParams.AssociatedAppName),
                                RetainCheckOut = false
                            }
                        };
                    }
                }
                else
                {
                    // An unmodified file gets UndoCheckOut only while the current user still holds
                    // the check-out; otherwise the action stays as it was.
                    if (fsParams.WasCheckedOut && isCheckedOutByMe)
                    {
                        Item.Action = FileActivityAction.UndoCheckOut;
                    }
                }
            }
        }
    }
}
