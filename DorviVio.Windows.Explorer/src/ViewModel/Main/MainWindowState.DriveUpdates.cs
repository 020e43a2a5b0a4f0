/*
 * Keeps the drive roots in FoldersTree and the navigation history in step with outside changes.
 * When sync options change, the drive covering that URL gets its HasSyncedItems flag and overlay
 * icon recomputed from the downloads database. When a root is removed from the tree, any selection
 * inside it is cleared. Drive update messages refresh the policy-related properties of the
 * matching root.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.Extensions;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Wpf;
using PostSharp.Patterns.Model;
using GongSolutions.Wpf.DragDrop;
using static System.Collections.Specialized.NotifyCollectionChangedAction;
using System.Windows;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Messaging;
using GalsaRio.Log;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {
        private void SyncOptionsChangedMessageHandler(DbItemMessage<DorviVio.Windows.LocalStore.SyncOptions> message)
        {

            var fileUrl = message.Item.FileUrl;
            // Picks the Storage or SharedStorage drive whose storage URL equals the changed item's URL, equals
            // it plus a trailing separator, or is a prefix of it. SingleOrDefault throws if more
            // than one drive matches.
            var folder = FoldersTree
                .SingleOrDefault(f => 
                    (f.Type == RootItemType.Storage || f.Type == RootItemType.SharedStorage) && 
                    f.StorageInfo != null &&
                    (f.StorageInfo.Url == fileUrl || f.StorageInfo.Url == $"{fileUrl}{f.StorageInfo.PathSeparator}" || fileUrl.StartsWith(f.StorageInfo.Url)));
            // A change under a URL that no storage drive covers is ignored.
            if (folder == null)
            {
                return;
            }

            var dbContext = _dbContextHelper.DownloadsDb();
            // True if any synced option lies under the drive's storage URL, or if the drive's own
            // FileUrl entry is itself synced.
            var hasChildren = dbContext.ExistsSyncedOptionsStartsWith(folder.StorageInfo.Url) || (dbContext.FindOneSyncOptionsByUrl(folder.FileUrl)?.IsSynced == true);
            // The icon is refreshed only when the flag actually flips, so repeated messages cost
            // no redraw.
            if (folder.HasSyncedItems != hasChildren)
            {
                folder.HasSyncedItems = hasChildren;
                folder.UpdateOverlayIcon();
            }
        }

        public void RemoveHistoryItems(string relativePath)
        {
            // Matches the path itself and its descendants, so "Docs" removes "Docs" and
            // "Docs\a.txt" but keeps "Docs2". ToList copies the matches first, so removal doesn't
            // alter HistoryItems while it is being enumerated.
            HistoryItems
                .Where(h=> h.FolderItem.RelativePath == relativePath || h.FolderItem.RelativePath.StartsWith($"{relativePath}\\"))
                .ToList()
                .ForEach(h=> HistoryItems.Remove(h));
        }

        private void FoldersTree_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only removals are acted on; other collection actions fall through.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var root in e.OldItems)
                {
                    // root is typed as object, so this is a reference comparison against the
                    // removed root.
                    if (CurrentFolder != null && CurrentFolder.Root == root)
                    {
                        // A null argument clears the current selection.
                        SelectedFolderChangedExecute(null);
                    }
                }
            }
        }

        private void UpdateDriveMessageHandler(UpdateDriveMessage message)
        {
            var drive = message?.Drive;
            // Null messages and drives that are not Storage or SharedStorage are ignored.
            if (drive == null || (drive.Type != RootItemType.Storage && drive.Type != RootItemType.SharedStorage))
            {
                return;
            }

            // Drives are matched by type and title, and the first hit is taken.
            var folder = FoldersTree.FirstOrDefault(f => f.Type == drive.Type && f.Title == drive.Title);
            if (folder != null)
            {
                UpdatePolicyRelatedProperties(folder);
            }

        }
    }
}
