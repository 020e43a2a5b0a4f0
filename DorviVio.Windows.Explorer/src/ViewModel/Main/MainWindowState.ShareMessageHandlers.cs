/*
 * These handlers react to messenger messages by updating the main window's state. Debug settings
 * set the breadcrumb title, the copy-path flag and the media player extensions. Refresh,
 * shared-item and file-request messages either reload the current folder or add a node to the
 * folder tree. The async handlers queue their work with Dispatcher.CurrentDispatcher.BeginInvoke
 * and await it, so each delegate runs as a dispatcher callback rather than inline.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.Properties;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Serialization;
using PostSharp.Aspects;
using GongSolutions.Wpf.DragDrop;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Common.Messages;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Common.Config;
using System.Diagnostics;
using DorviVio.Windows.Common.Wpf.Messages;
using System.Windows.Threading;
using DorviVio.Desktop.ApiClient.OpenApi;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {
        #region commands handlers

        void DebugSettingsChangedMessageHandler(DebugSettingsChangedMessage message)
        {
            DebugSettings debug = message.Debug;

            // A null or empty SystemName falls back to the localized product title.
            Breadcrumbs.Title = string.IsNullOrEmpty(debug.SystemName) ? LocaleStrings.Instance.DorviVio : debug.SystemName;

            IsDebugShowCopyPath = debug.IsShowCopyPath;

            IsMediaPlayerEnabled = debug.IsMediaPlayerEnabled;
            // The list is never null: it is empty when the player is disabled or no array is
            // given, and otherwise lower-cased, e.g. ["MP4","Mkv"] becomes ["mp4","mkv"].
            MediaPlayerExtensions = IsMediaPlayerEnabled ?
                debug.MediaPlayerExtensionsArray?.ToList()?.ConvertAll(s => s.ToLower()) ?? new List<string>()
                : new List<string>();
        }

        void RefreshCurrentFolderMessageHandler(RefreshCurrentFolderMessage message)
        {
            RefreshCurrentFolder(message.IsLoadFromBackend);
        }

        async void SharedOutItemUpdatedMessageHandler(SharedOutItemUpdatedMessage message)
        {
            // Queues the work on the dispatcher of the thread running this handler; the await
            // resumes once the delegate has run.
            await Dispatcher.CurrentDispatcher.BeginInvoke((Action)(SharedOutItemUpdatedMessageHandlerDelegate));
        }

        void SharedOutItemUpdatedMessageHandlerDelegate()
        {
            // The view reloads only while a Shared root is open at its top level, where the shared
            // path is empty; deeper shared folders are left unchanged.
            if (CurrentFolder?.Root?.Type == RootItemType.Shared)
            {
                if (string.IsNullOrEmpty(SharedFilesState.Path?.Path))
                    RefreshCurrentFolder(null);
            }
        }

        async void FileRequestCreatedMessageHandler(FileRequestCreatedMessage message)
        {
            await Dispatcher.CurrentDispatcher.BeginInvoke((Action<FileRequestCreatedMessage>)FileRequestCreatedMessageHandlerDelegate, message);
        }

        void FileRequestCreatedMessageHandlerDelegate(FileRequestCreatedMessage message)
        {
            FileRequestCreatedMessage body = message;
            var fileSource = CurrentFolder?.Root;
            // If the current folder is the file-request root itself, the new request appears by
            // reloading it.
            if (fileSource?.Type == RootItemType.FileRequest && CurrentFolder is RootItem)
            {
                RefreshCurrentFolder(null);
            }
            else if (!string.IsNullOrEmpty(body.FolderUrl))
            {
                // This branch reloads only when the new folder is a direct child of the current
                // folder. For example, with current URL "/a" and separator "/", the URL "/a/b" has
                // its last "/" at index 2, which equals the length, so the view refreshes. The URL
                // "/a/b/c" has its last "/" at index 4, so it does not.
                if (fileSource?.Type == RootItemType.Storage && fileSource.StorageInfo != null && body.FolderUrl.StartsWith(CurrentFolder.FileUrl + fileSource.StorageInfo.PathSeparator) && body.FolderUrl.LastIndexOf(fileSource.StorageInfo.PathSeparator) == CurrentFolder.FileUrl.Length)
                    RefreshCurrentFolder(null);
                else
                {
                    // Only the first Storage root whose storage URL is a prefix of the new
                    // folder's URL is used; if none matches, the tree is left unchanged.
                    fileSource = FoldersTree.FirstOrDefault(f => f.Type == RootItemType.Storage && f.StorageInfo != null && body.FolderUrl.StartsWith(f.StorageInfo.Url));
                    if (fileSource != null)
                    {
                        // For example, a storage URL "root/" with FolderUrl "root/x/y" gives the
                        // relative path "x/y", which splits into ["x","y"].
                        var relativePath = body.FolderUrl.Substring(fileSource.StorageInfo.Url.Length);

                        var parts = relativePath.Split(fileSource.StorageInfo.PathSeparator.ToCharArray());
                        FolderItem folder = fileSource;
                        // Every part except the last is matched by title, ignoring case; a missing
                        // step makes folder null and stops the walk.
                        for (var i = 0; i < parts.Length - 1 && folder != null; i++)
                        {
                            folder = folder.Folders.FirstOrDefault(f => f.Title.Equals(parts[i], StringComparison.InvariantCultureIgnoreCase));
                        }

                        // The last part becomes the new node's title; if the walk failed, nothing
                        // is added.
                        folder?.Folders.Add(new FolderItem(parts[parts.Length - 1]) { Parent = folder, Modified = DateTime.Now, Created = DateTime.Now, ServerModified = DateTime.Now, ServerCreated = DateTime.Now, FileUrl = body.FolderUrl, IsShareFolderSupported = IsShareFolderSupported });
                    }
                }
            }
        }

        async void UpdateSharedInVisibilityMessageHandler(UpdateSharedInVisibilityMessage message)
        {
            // The tree is changed on the UI thread, as FileRequestCreatedMessageHandler does.
            await Dispatcher.CurrentDispatcher.BeginInvoke((Action<bool>)UpdateSharedInVisibilityMessageHandlerDelegate, message.IsVisible);
        }


        #endregion
    }
}
