/*
 * Keeps the special top-level entries of the folder tree in step with the user's settings: a
 * shared root holding shared-in, shared-out and managed-share folders, and a quick access root.
 * The same item instances are reused from the s-prefixed fields' Value, so removing and re-adding
 * an entry restores the same object. FoldersTree and Breadcrumbs.Folders are changed together, and
 * CurrentFolder is cleared when the item it points at leaves the tree. RefreshSharedInOut reads
 * IsUploadRequestSupported, which LoadPolicies sets, so its result depends on policies having been
 * loaded first.
 */
using CommunityToolkit.Mvvm.Input;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.Explorer.Helpers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Timers;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Common.Config;
using GalsaRio.Common.Wpf;
using GalsaRio.Common.Wpf.Interfaces;
using GalsaRio.Log;
using PostSharp.Patterns.Model;
using System;
using System.Windows;
using System.Linq;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.Preview.Common;
using System.Collections.Generic;
using Microsoft.Win32;
using DorviVio.Desktop.ApiClient;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState
    {
        #region Event message handler
        /// <summary>
        /// Shows or hides the shared-in part of the shared root. The whole shared root is added
        /// when it is missing, and removed only when shared-out is not shown either. Any failure
        /// goes to HandleException.
        /// </summary>
        private void UpdateSharedInVisibilityMessageHandlerDelegate(bool isVisible)
        {
            GalsaRio.Log.Logger.Debug("UpdateSharedInVisibilityMessageHandlerDelegate", isVisible);
            try
            {
                // With an empty tree nothing is inserted or removed, so a visibility message that
                // arrives before the tree is filled has no effect.
                if (FoldersTree.Count > 0)
                {
                    var sharedRootItem = FoldersTree.FirstOrDefault(f => f.Type == RootItemType.Shared) as SharedRootItem;
                    GalsaRio.Log.Logger.Info("shared - ", sharedRootItem?.ToString() ?? "not visible");

                    if (isVisible)
                    {
                        if (sharedRootItem == null)
                        {
                            // The reused root is put at index 0 of both the tree and the
                            // breadcrumbs, so their positions match.
                            sharedRootItem = sSharedRoot.Value;
                            FoldersTree.Insert(0, sharedRootItem);
                            Breadcrumbs.Folders.Insert(0, sharedRootItem);
                        }
                    }
                    else if (sharedRootItem?.ShowSharedOut != true)
                    {
                        // This is reached when the root is kept hidden because it does not show
                        // shared-out, or when no root exists (null is not true). The root stays
                        // while it still shows shared-out.
                        FoldersTree.Remove(sharedRootItem);
                        Breadcrumbs.Folders.Remove(sharedRootItem);
                        // Clears the selection when it is the root itself or any folder whose Root
                        // is this root, so the view is not left on a detached item.
                        if (CurrentFolder == sharedRootItem || CurrentFolder?.Root == sharedRootItem)
                        {
                            CurrentFolder = null;
                        }
                    }

                    // The variable still points at the root even after it was removed above, so
                    // its flag and its shared-in child are updated anyway.
                    if (sharedRootItem != null)
                    {
                        // Shared In
                        var oldSharedInDisplayValue = sharedRootItem.ShowSharedIn != isVisible;
                        sharedRootItem.ShowSharedIn = isVisible;

                        // Update folders tree
                        if (oldSharedInDisplayValue)
                        {
                            // The child list is only touched when the flag changed. For example,
                            // with ShowSharedIn false and isVisible true, the folder is looked up
                            // and, if it is absent, inserted at index 0.
                            var sharedInFolder = sharedRootItem.Folders.OfType<SharedFolderItem>().FirstOrDefault(f => f.Type == SharedFolderItemType.SharedIn);
                            if (isVisible)
                            {
                                if (sharedInFolder == null)
                                {
                                    sharedInFolder = sSharedInFolderItem.Value;
                                    sharedRootItem.Folders.Insert(0, sharedInFolder);
                                }
                            }
                            else
                            {
                                if (sharedInFolder != null)
                                {
                                    sharedRootItem.Folders.Remove(sharedInFolder);
                                    // Only an exact match is cleared here, unlike the root case
                                    // above, which also checks CurrentFolder.Root.
                                    if (CurrentFolder == sharedInFolder)
                                    {
                                        CurrentFolder = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
        #endregion

        /// <summary>
        /// Copies feature flags and the new-document list from the user settings into this state.
        /// They drive what the shared root and the menus offer.
        /// </summary>
        private void LoadPolicies()
        {
            Logger.Debug("LoadPolicies");

            try
            {
                var config = SettingsBase<Configuration>.Instance.UserSettings;
                IsUploadRequestSupported = config.UploadRequests;
                IsDesktopSyncEnabled = config.DesktopSync;
                IsTagSupported = config.DocumentTagsConfigured;
                // Each configured entry is wrapped with the shared NewDocumentCommand. A null list
                // in the settings leaves NewDocuments null.
                NewDocuments = config.NewDocuments?.ConvertAll(d => new NewDocumentItem(d, NewDocumentCommand));
            }
            catch (Exception e)
            {
                // Failures are only logged here, not passed to HandleException. Flags set before
                // the failing line keep their new values, and the rest keep their old ones.
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Rebuilds the shared root. An existing root is first emptied, then, depending on
        /// isCreating, it is inserted, left in place or removed, based on shared-out, shared-in
        /// items and upload-request support.
        /// </summary>
        private void RefreshSharedInOut(bool isCreating)
        {
            Logger.Debug("RefreshSharedInOut", isCreating);
            try
            {
                var coll = FoldersTree;
                var hasSharedIn = coll.Where(f => f.Type == RootItemType.Shared).Count() > 0;
                var hasSharedInItems = SettingsBase<Configuration>.Instance.UserSettings.SharedInItemsCount > 0;
                // Shared-out counts as present exactly when a shared root is already in the tree.
                var hasSharedOut = hasSharedIn;
                // SingleOrDefault throws if the tree holds more than one shared root; that
                // exception ends up in HandleException.
                var oldSharedRoot = FoldersTree.SingleOrDefault(f => f.Type == RootItemType.Shared) as SharedRootItem;

                // Shared root folder can contain shared in, shared out, or both
                if (oldSharedRoot != null)
                {
                    var sharedInFolder = oldSharedRoot.Folders.FirstOrDefault(f => (f as SharedFolderItem).Type == SharedFolderItemType.SharedIn) as SharedFolderItem;
                    // Each child's own list is emptied before the root's list is cleared, and the
                    // shared file list is cleared with them, so no stale entries stay reachable.
                    sharedInFolder?.Folders.Clear();

                    var sharedOutFolder = oldSharedRoot.Folders.FirstOrDefault(f => (f as SharedFolderItem).Type == SharedFolderItemType.SharedOut) as SharedFolderItem;
                    sharedOutFolder?.Folders.Clear();

                    var managedSharesFolder = oldSharedRoot.Folders.FirstOrDefault(f => (f as SharedFolderItem).Type == SharedFolderItemType.ManagedFolders) as SharedFolderItem;
                    managedSharesFolder?.Folders.Clear();

                    oldSharedRoot.Folders.Clear();
                    SharedFilesState.SharedFiles.Clear();
                }

                if (isCreating)
                {
                    // With nothing to show, the method returns after the clearing above, so an
                    // existing root stays in the tree with no children.
                    if (!(hasSharedOut || hasSharedInItems || IsUploadRequestSupported))
                    {
                        return;
                    }

                    var sharedRoot = sSharedRoot.Value;
                    sharedRoot.ShowSharedOut = hasSharedOut;
                    sharedRoot.ShowSharedIn = hasSharedInItems;
                    // On creation the root goes into the tree only, at index 0, not into the
                    // breadcrumbs.
                    coll.Insert(0, sharedRoot);
                }
                else
                {
                    if (!hasSharedOut && !hasSharedInItems && !IsUploadRequestSupported)
                    {
                        // When nothing is left to show, the root is taken out of both lists, and a
                        // reload of the shared-in count is queued so the decision can be
                        // revisited.
                        var oldRoot = coll.SingleOrDefault(f => f.Type == RootItemType.Shared) as SharedRootItem;
                        if (oldRoot != null)
                        {
                            coll.Remove(oldRoot);
                            Breadcrumbs.Folders.Remove(oldRoot);
                            App.Instance.FileActivityHandler.AddToQueue(new FileActivityTimerItem(typeof(ReloadSharedInCountTask)));
                        }
                        return;
                    }

                    // A root that is already present is kept as it is. Its children were cleared
                    // above and are not rebuilt here.
                    if (coll.SingleOrDefault(f => f.Type == RootItemType.Shared) != null)
                    {
                        return;
                    }

                    // Only a tree without a shared root gets this far, so hasSharedOut is false.
                    // For example, with SharedInItemsCount 3, a root with ShowSharedOut false and
                    // ShowSharedIn true is inserted at index 0.
                    var indexToInsert = 0;
                    var newRoot = sSharedRoot.Value;
                    newRoot.ShowSharedOut = hasSharedOut;
                    newRoot.ShowSharedIn = hasSharedInItems;

                    if (indexToInsert > coll.Count)
                    {
                        coll.Add(newRoot);
                        Breadcrumbs.Folders.Add(newRoot);
                    }
                    else
                    {
                        coll.Insert(indexToInsert, newRoot);
                        Breadcrumbs.Folders.Insert(indexToInsert, newRoot);
                    }

                    // Queues a fresh count of shared-in items through the file activity handler
                    // after the root is added.
                    App.Instance.FileActivityHandler.AddToQueue(new FileActivityTimerItem(typeof(ReloadSharedInCountTask)));
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        /// <summary>
        /// Puts the quick access root into the tree and the breadcrumbs (first, so a shared root
        /// inserted later goes before it) with a folder for each quick access view the server
        /// supports: favourites, history, watches (track changes) and checked-out files.
        /// </summary>
        private void RefreshQuickAccess()
        {
            Logger.Debug("RefreshQuickAccess");
            try
            {
                var quickAccessRoot = sQuickAccessRoot.Value;
                // The folder list is rebuilt from scratch on each call, so repeated refreshes do
                // not add duplicate folders.
                quickAccessRoot.Folders.Clear();
                if (IsSupportFavourites)
                {
                    quickAccessRoot.Folders.Add(sFavouritesFolder.Value);
                }

                // History is added on every call, whatever the server supports.
                quickAccessRoot.Folders.Add(sHistoryFolder.Value);
                if (IsSupportTrackChanges)
                {
                    quickAccessRoot.Folders.Add(sWatchesFolder.Value);
                }

                if (IsSupportCheckedOutQuickAccess)
                {
                    quickAccessRoot.Folders.Add(sCheckedOutFolder.Value);
                }

                // The root is inserted only once; later calls only refresh its folders.
                if (!FoldersTree.Contains(quickAccessRoot))
                {
                    FoldersTree.Insert(0, quickAccessRoot);
                    Breadcrumbs.Folders.Insert(0, quickAccessRoot);
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
    }
}
