/*
 * Opens a location in the explorer from a link string. The link can be a storage web link or an
 * esLink. StarEsLink first requires the client to be online and the link to match one of two URL
 * patterns from the common constants. It then checks that the link starts with the configured
 * server name. The web pattern's captured command picks one of four handlers: shared storage,
 * shared-in files, sender files or upload request. An esLink is resolved through the shared-path
 * API and opened with NavigateToFilePath. Every path sets isSuccess and an optional error string,
 * which one message box reports at the end, while IsLoadingFiles stays raised for the whole run.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    using System.Collections.Concurrent;
    using System.IO;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Telerik.Windows;
    using Telerik.Windows.Data;
    using Common.SoapResults;

    using DorviVio.Windows.Common.Exceptions;
    using Commands.Main;
    using Common.Interfaces;
    using Interfaces;
    using Resources;
    using ViewModel.SharedFiles;

    using DorviVio.Windows.Common.Interfaces;

    using DorviVio.Windows.FileActivity.ViewModel.Main;

    using PostSharp.Aspects;
    using PostSharp.Patterns.Model;

    public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, GongSolutions.Wpf.DragDrop.IDropTarget, DorviVio.Windows.FileActivity.Interfaces.IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {
        
        /// <summary>
        /// Being async void, callers cannot await completion or observe exceptions, so every
        /// failure is handled inside. Those are either a message box built from isSuccess and
        /// getErrorString, or HandleException for anything the inner code does not catch.
        /// </summary>
        public async void StarEsLink(string esUrl)
        {
            try
            {
                // Raised before any awaits and lowered only in the finally block, so the loading
                // state covers all the delays and folder loads below, including runs that throw.
                this.IsLoadingFiles = true;

                // Stays null unless a branch picks a specific message; a failure that leaves it
                // null falls back to the generic invalid-link text at the end.
                string getErrorString = null;
                bool isSuccess = true;

                // Both patterns are evaluated up front. The web match takes priority below, and
                // the esLink match is used only when the web pattern fails.
                Match match = Regex.Match(esUrl, GalsaRio.Common.Constants.CMD_LINE_URL_REGEX_ESLINK);
                Match matchStorageUrlId = Regex.Match(esUrl, GalsaRio.Common.Constants.CMD_LINE_URL_REGEX_WEB);
                //we should support both esLink or direct link with storige guid
                if (!this.IsOnline)
                {
                    // The online check comes before any pattern test, so an offline client always
                    // gets the network error, even for a malformed link.
                    isSuccess = false;
                    getErrorString = LocaleStrings.Instance.StringNetworkError;
                }
                else if (match.Success || matchStorageUrlId.Success)
                {
                    // Applies to both link kinds: a link that matches a pattern but does not begin
                    // with this server name (compared case-insensitively) is rejected with the
                    // wrong-server message.
                    String serverPath = Commands.Main.CopyPathCommand.GetServerName();
                    if (esUrl.StartsWith(serverPath, StringComparison.InvariantCultureIgnoreCase))
                    {
                        //waiting 5 sec for load folder tree
                        for (int counter = 0; counter < 10 && this.FoldersTree.Count == 0; counter++)
                        {
                            // Leaves the loop as soon as FoldersTree has any root. If it is still
                            // empty after ten 500 ms waits, execution continues anyway and the
                            // root lookups below simply find nothing.
                            await Task.Delay(500);
                        }

                        //strId can be guid or hierarchical path
                        if (matchStorageUrlId.Success)
                        {
                            // Groups are taken counting from the end: the last group is the id or
                            // path, and the third from last is the command text compared below. A
                            // command matching none of the four strings leaves isSuccess true, so
                            // nothing is shown.
                            string strId = matchStorageUrlId.Groups[matchStorageUrlId.Groups.Count - 1].Value;
                            string cmdType = matchStorageUrlId.Groups[matchStorageUrlId.Groups.Count - 3].Value;
                            
                            if (cmdType.Equals("Storage?SharedStorageId=", StringComparison.InvariantCultureIgnoreCase))
                            {
                                //this is regural share storage link
                                System.Guid driveId;
                                if (System.Guid.TryParse(strId, out driveId))
                                {
                                    // Shared storage roots are matched by the Guid in
                                    // StorageInfo.DriveId; roots without StorageInfo are skipped.
                                    RootItem root = this.FoldersTree.FirstOrDefault(f => f.StorageInfo != null && f.StorageInfo.DriveId == driveId);
                                    if (root == null)
                                    {
                                        //refresh and wait for load folder tree
                                        await Task.Run(() => this.RefreshSharedStorages());
                                        // The refresh runs on the thread pool and is followed by
                                        // one fixed one-second pause before the single retry
                                        // lookup; there is no further polling.
                                        await Task.Delay(1000);
                                        root = this.FoldersTree.FirstOrDefault(f => f.StorageInfo != null && f.StorageInfo.DriveId == driveId);
                                    }
                                    //navigate to share
                                    if (root != null)
                                    {
                                        // The root is passed as both the target and its parent
                                        // with no items to select, so the view simply opens the
                                        // storage root.
                                        this.NavigateToItem(root, root, null);
                                    }
                                    else
                                    {
                                        // A valid Guid with no matching root, even after the
                                        // refresh, is reported as missing permission.
                                        getErrorString = DorviVio.Windows.Common.LocaleStrings.Instance.LoginStatusNoPermissions;
                                        isSuccess = false;
                                    }
                                }
                                else
                                {
                                    // An id that is not a Guid leaves getErrorString null, so the
                                    // generic invalid-link message is shown.
                                    isSuccess = false;
                                }
                            }
                            else if (cmdType.Equals("Storage/ShowSharedFiles/", StringComparison.InvariantCultureIgnoreCase))
                            {
                                //this link should be opanned on shared_in folder
                                string[] tuple = strId.Split('/');
                                // Starts as failure and becomes true only when at least one listed
                                // share is found. Any missing folder along the way therefore ends
                                // in the wrong-link message.
                                isSuccess = false;
                                // The id must hold exactly one '/': for "user/a1,b2" the sender
                                // name is "user" and the share ids are "a1" and "b2". Zero or two
                                // or more slashes fail.
                                if (tuple.Length == 2)
                                {
                                    string username = tuple[0];
                                    string[] shareIds = tuple[1].Split(',');
                                    //find share_in folder
                                    RootItem sharedRoot = this.FoldersTree.FirstOrDefault(f => f.Type == RootItemType.Shared);
                                    if (sharedRoot != null)
                                    {
                                        // Each SelectedFolderChangedExecute call is awaited before
                                        // the next lookup, because the child folders and shared
                                        // files searched next are read from the folder that was
                                        // just loaded. The order is shared root, then shared-in
                                        // folder, then sender folder.
                                        await this.SelectedFolderChangedExecute(sharedRoot, null, false, true, false);
                                        FolderItem itemToSearch = sharedRoot.Folders.FirstOrDefault(f => (f as SharedFolderItem)?.Type == SharedFolderItemType.SharedIn);
                                        //load files in share_in
                                        if (itemToSearch != null)
                                        {
                                            await this.SelectedFolderChangedExecute(itemToSearch, null, false, true, false);
                                            // find sender folder
                                            SharedFolderItem itemSharedToSearch = itemToSearch.Folders.FirstOrDefault(f => f.Title.Equals(username)) as SharedFolderItem;
                                            if (itemSharedToSearch != null)
                                            {
                                                //fordel should ready
                                                await this.SelectedFolderChangedExecute(itemSharedToSearch, null, false, true, false);
                                                //set selected
                                                itemSharedToSearch.IsFolderSelected = true;
                                                List<object> filesToSelect = new List<object>();
                                                //select files in share_in
                                                foreach (string shareId in shareIds)
                                                {
                                                    // Share ids are compared with string.Equals, so case
                                                    // must match exactly, unlike the sender-files
                                                    // branch, which lowercases both sides. Ids that are
                                                    // not found are skipped silently.
                                                    if (itemSharedToSearch.SharedFiles.FirstOrDefault(f => f.ShareId.Equals(shareId)) is SharedFileItem file)
                                                    {
                                                        filesToSelect.Add(file);
                                                    }
                                                }
                                                isSuccess = filesToSelect.Count > 0;
                                                // The selection is handed to SharedFilesState as
                                                // ItemsToSelect rather than applied here. The list
                                                // is assigned even when empty, in which case
                                                // isSuccess is false and the error is shown.
                                                this.SharedFilesState.ItemsToSelect = filesToSelect;
                                            }
                                        }
                                    }
                                }

                                if (!isSuccess)
                                {
                                    getErrorString = LocaleStrings.Instance.StringErrorSharedInOutWrongLink;
                                    // The raw id text, including the user name part, is logged for
                                    // every shared-in failure, whatever step failed.
                                    GalsaRio.Log.Logger.Error($"Invalid strId - {strId}");
                                }
                            }
                            else if (cmdType.Equals("Storage/ShowSenderFiles/", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // shown sender files
                                string[] shareIds = strId.ToLower().Split(',');
                                // Both the requested ids and, below, each loaded ShareId are
                                // lowercased, so this match ignores case.
                                isSuccess = false;
                                //load file info
                                const bool needToFilterOutShareToSender = false;
                                // Loads the complete shared-out list through the loader factory,
                                // with IsFilterOutShareToSender false. It then keeps only entries
                                // whose lowercased ShareId is among the requested ids; ids with no
                                // entry are ignored.
                                List<SharedFileItem> itemsToSelect =
                                    (await _sharedFilesLoaderFactory
                                        .GetSharedFilesLoader(SharedFilesMode.SharedOut)
                                        .LoadFilesForPath(new SharedFilesPath { IsFilterOutShareToSender = needToFilterOutShareToSender })
                                    ).FindAll(f => shareIds.Contains(f.ShareId.ToLower()));
                                
                                if (itemsToSelect.Count > 0)
                                {
                                    FolderItem currentNavigatedItem = null;
                                    List<StorageItem> itemsToSelect2 = null;
                                    // Only the first matching entry decides the root and the
                                    // folder to open; the other entries are assumed to live beside
                                    // it.
                                    SharedFileItem firstItemToSelect = itemsToSelect[0];
                                    string sharedLink0 = firstItemToSelect.Link;
                                    // A root matches when its StorageInfo.Url is a prefix of the
                                    // first link. The "-" fallback keeps StartsWith from getting
                                    // null when a Storage or SharedStorage root has no StorageInfo
                                    // or Url.
                                    RootItem parentToSelect = this.FoldersTree.FirstOrDefault(r => (r.Type == RootItemType.Storage || r.Type == RootItemType.SharedStorage) &&
                                                                                                   sharedLink0.StartsWith(r.StorageInfo?.Url ?? "-"));
                                    if (parentToSelect != null)
                                    {
                                        if (itemsToSelect.Count == 1 && firstItemToSelect.File is FolderItem)
                                        {
                                            // A single shared folder is opened as the location
                                            // itself. Its title is the text after the last
                                            // separator: with "/" as separator, "S/docs/q1" gives
                                            // a folder titled "q1" with FileUrl "S/docs/q1".
                                            currentNavigatedItem = new FolderItem(sharedLink0.Substring(sharedLink0.LastIndexOf(parentToSelect.StorageInfo.PathSeparator) + 1)) 
                                            { 
                                                FileUrl = sharedLink0,
                                                IsShareFolderSupported = this.IsShareFolderSupported 
                                            };
                                            // In this case itemsToSelect2 stays null, so
                                            // NavigateToItem opens the folder without selecting
                                            // anything in it.
                                            isSuccess = true;
                                        }
                                        else
                                        {
                                            //try get current share folder
                                            string link = sharedLink0.Substring(0, sharedLink0.LastIndexOf(parentToSelect.StorageInfo.PathSeparator));
                                            // Compares the first item's parent path plus one
                                            // separator with the root URL. For root Url "S/" and
                                            // link "S/f.txt", the parent path is "S", and "S" +
                                            // "/" equals "S/", so the root itself is opened.
                                            if (link + parentToSelect.StorageInfo.PathSeparator == parentToSelect.StorageInfo.Url)
                                            {
                                                currentNavigatedItem = parentToSelect;
                                            }
                                            else
                                            {
                                                // Otherwise a FolderItem is built for the parent
                                                // path, titled by its last segment: link
                                                // "S/docs/f.txt" gives parent "S/docs", titled
                                                // "docs".
                                                currentNavigatedItem = new FolderItem(link.Substring(link.LastIndexOf(parentToSelect.StorageInfo.PathSeparator) + 1))
                                                {
                                                    FileUrl = link,
                                                    IsShareFolderSupported = this.IsShareFolderSupported
                                                };
                                            }

                                            // The items to select are new FolderItem or FileItem
                                            // objects, built from each entry's title and link and
                                            // parented to the folder being opened. They are not
                                            // looked up in the tree, and only folders get
                                            // IsShareFolderSupported.
                                            itemsToSelect2 = new List<StorageItem>();
                                            foreach (SharedFileItem file in itemsToSelect)
                                            {
                                                if (file.File is FolderItem)
                                                {
                                                    itemsToSelect2.Add(new FolderItem(file.FileTitle){
                                                        FileUrl = file.Link,
                                                        Parent = currentNavigatedItem,
                                                        IsShareFolderSupported = this.IsShareFolderSupported
                                                    });
                                                }
                                                else
                                                {
                                                    itemsToSelect2.Add(new FileItem(file.FileTitle)
                                                    {
                                                        FileUrl = file.Link,
                                                        Parent = currentNavigatedItem
                                                    });
                                                }
                                            }
                                            isSuccess = true;
                                        }

                                        // Runs only when a root was found; with no matching root,
                                        // isSuccess stays false and the wrong-link error follows.
                                        this.NavigateToItem(currentNavigatedItem, parentToSelect, itemsToSelect2);

                                    }
                                }

                                if (!isSuccess)
                                {
                                    getErrorString = LocaleStrings.Instance.StringErrorSharedInOutWrongLink;
                                    GalsaRio.Log.Logger.Error($"Invalid strId - {strId}");
                                }
                            }
                            else if (cmdType.Equals("UploadRequest?RequestId=", StringComparison.InvariantCultureIgnoreCase))
                            {
                                System.Guid requestId;
                                // The Guid is parsed only to validate the id; the lookup below
                                // compares ShareId with the original strId text, case-sensitively.
                                if (System.Guid.TryParse(strId, out requestId))
                                {
                                    RootItem storageRoot = this.FoldersTree.FirstOrDefault(f => f.Type == RootItemType.Shared);
                                    await this.SelectedFolderChangedExecute(storageRoot, null, false, true, false);
                                    // The ?. guards the case with no Shared root: folderItem then
                                    // becomes null and the wrong-link error is reported.
                                    FolderItem folderItem = storageRoot?.Folders.FirstOrDefault(f => f.FolderType == FolderItemType.FileRequest);
                                    if (folderItem != null)
                                    {
                                        // Opening the file-request folder loads
                                        // SharedFilesState.SharedFiles, which the next line
                                        // searches; without this awaited call the list would not
                                        // hold that folder's entries.
                                        await this.SelectedFolderChangedExecute(folderItem, null, false, true, false);
                                        SharedFileItem sharedFile = this.SharedFilesState.SharedFiles.FirstOrDefault(f => f.ShareId.Equals(strId));

                                        if (sharedFile != null)
                                        {
                                            // Opens the request through the same command a
                                            // double-click in the shared files list runs.
                                            this.SharedFilesState.FileMouseLeftDoubleClickCommand.Execute(sharedFile);
                                        }
                                        else
                                        {
                                            isSuccess = false;
                                            // Wrong request package id" or "Request Expired
                                            getErrorString = LocaleStrings.Instance.StringErrorFileRequestExpired;
                                            // The log line uses the parsed Guid and the localized
                                            // message, while the user sees the expired-request
                                            // text.
                                            GalsaRio.Log.Logger.Error($"{getErrorString} - {requestId}");

                                        }
                                    }
                                    else
                                    {
                                        isSuccess = false;
                                        getErrorString = LocaleStrings.Instance.StringErrorFileRequestWrongLink;
                                        // This failure means the Shared root has no file-request
                                        // folder, yet it gets the same message as an id that is
                                        // not a Guid.
                                        GalsaRio.Log.Logger.Error($"Invalid strId - {requestId}");
                                    }
                                }
                                else
                                {
                                    isSuccess = false;
                                    getErrorString = LocaleStrings.Instance.StringErrorFileRequestWrongLink;
                                    GalsaRio.Log.Logger.Error($"Invalid strId - {strId}");
                                }
                            }
                        }
                        else
                        {
                            RootItem driveItem = null;
                            string filePath = null;
                            // For esLinks the id is taken from the second-to-last group of the
                            // esLink match.
                            string tmpId = match.Groups[match.Groups.Count - 2].Value;

                            try
                            {
                                System.Guid linkGuidId;
                                if (System.Guid.TryParse(tmpId, out linkGuidId))
                                {
                                    // The shared-path API resolves the link Guid into a drive
                                    // (numeric id or Guid), a path and a shared flag. If the text
                                    // is not a Guid this call is skipped, driveItem stays null and
                                    // the generic invalid-link message results.
                                    var linkInfo = await _sharedPathApi.GetSharedPath(linkGuidId);

                                    // A result needs either a positive DriveId or a DriveGuid;
                                    // without both it counts as a failure with no specific
                                    // message.
                                    if (linkInfo != null && (linkInfo.DriveId > 0 || linkInfo.DriveGuid != null))
                                    {
                                        // A root matches on numeric drive id, or on its drive Guid;
                                        // roots without StorageInfo (Quick Access) match neither.
                                        driveItem = this.FoldersTree.FirstOrDefault(i => i.StorageInfo?.Id == linkInfo.DriveId 
                                                                                    || (linkInfo.DriveGuid != null && i.StorageInfo?.DriveId == linkInfo.DriveGuid.Value));
                                        //if user don`t see share root
                                        if (driveItem == null && linkInfo.IsShared)
                                        {
                                            //refresh and wait for load folder tree
                                            await Task.Run(() => this.RefreshSharedStorages());
                                            await Task.Delay(1000);
                                            // The retry after refreshing matches only on the
                                            // numeric drive id and only among Shared-type roots,
                                            // not on DriveGuid.
                                            driveItem = this.FoldersTree.FirstOrDefault(i => i.StorageInfo?.Id == linkInfo.DriveId && i.Type == RootItemType.Shared);
                                        }

                                        if (driveItem == null)
                                        {
                                            isSuccess = false;
                                        }
                                        else
                                        {
                                            // The path is kept for NavigateToFilePath below and is
                                            // only set when a drive root was found.
                                            filePath = linkInfo.Path;
                                        }
                                    }
                                    else
                                    {
                                        isSuccess = false;
                                    }
                                }

                            }
                            catch (SoapHandlerException ex)
                            {
                                // Only SoapHandlerException is caught here; any other exception
                                // reaches the outer catch and HandleException, with no message box
                                // from this method.
                                isSuccess = false;
                                GalsaRio.Log.Logger.Error(ex);

                                // Each of the three error codes picks its own localized message.
                                // Any other code leaves getErrorString null, so the generic
                                // invalid-link text is shown.
                                if (ex.ErrorCode == -10006)
                                {
                                    getErrorString = LocaleStrings.Instance.StringErrorBackendNotSupport;
                                }
                                else if (ex.ErrorCode == -1024)
                                {
                                    getErrorString = LocaleStrings.Instance.StringErrorESLinkNotFound;
                                }
                                else if (ex.ErrorCode == -1025)
                                {
                                    getErrorString = LocaleStrings.Instance.StringErrorESLinkNoPermission;
                                }
                            }

                            //navigate to esLink
                            if (driveItem != null)
                            {
                                // Success is now whatever NavigateToFilePath reports, which
                                // replaces any earlier value of isSuccess.
                                isSuccess = await NavigateToFilePath(driveItem, filePath);
                            }
                            else
                            {
                                // Reached when the id was not a Guid, the lookup failed or threw,
                                // or no root matched. A message picked in the catch block is kept.
                                isSuccess = false;
                            }
                        }
                    }
                    else
                    {
                        isSuccess = false;
                        getErrorString = LocaleStrings.Instance.StringErrorWrongServerName;
                    }
                }
                else
                {
                    isSuccess = false;
                    // The link is URL-decoded before it is put into the message, so
                    // percent-escapes read as plain text.
                    getErrorString = String.Format(LocaleStrings.Instance.StringErrorDorviVioUrlIsNotValid, HttpUtility.UrlDecode(esUrl));
                }

                if (!isSuccess)
                {
                    // Failures that picked no specific message, such as a bad Guid or an unmatched
                    // drive, end up here with the generic invalid-link text.
                    if (String.IsNullOrEmpty(getErrorString))
                    {
                        getErrorString = LocaleStrings.Instance.StringErrorInvalidLink;
                    }

                    // All failures are reported through one message box with an OK button and an
                    // Information icon, never as an error dialog.
                    this.View.ShowMessageBox(getErrorString, global::System.Windows.MessageBoxButton.OK, global::System.Windows.MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Covers exceptions from any await above, including the folder loads, the
                // sender-files loader and navigation.
                HandleException(ex);
            }
            finally
            {
                // Runs on every path, including exceptions, so the loading state is always cleared
                // after the message box closes.
                this.IsLoadingFiles = false;
            }
        }
    }
}
