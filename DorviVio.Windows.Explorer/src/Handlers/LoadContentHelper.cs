/*
 * Loads what the explorer's views show and keeps the navigation history, with all view state read
 * from and written to the shared MainWindowState. LoadFolderContent and LoadSearchContent wait for
 * the app to finish starting, then fetch ESFileInfo records from the recycle bin, the files cache,
 * the drive or search APIs, or local offline files. ProcessGetFilesList turns these records into
 * view items in parallel through ProcessFile, which drops them into concurrent bags. Back on the
 * awaiting context, the bags fill the folder's tree children and the main file list, and
 * ProcessOverlays then refreshes icons, thumbnails and local metadata in the background.
 * LoadSharedContent builds the Shared sections, and AddHistoryItem followed by UpdateHistoryItems
 * keeps the newest history entry at index 0.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsHistory;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.ViewModel;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using GalsaRio.Common.Wpf.Comparers;
using GalsaRio.Log;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.Utils;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;
using Config = DorviVio.Windows.Common.Config;
using EsStorage = DorviVio.Windows.Common.EsStorage;

namespace DorviVio.Windows.Explorer.Handlers
{
    /// <summary>
    /// Every collaborator comes in through the constructor, and every result ends up in
    /// sMainWindowState rather than being returned, so callers read the outcome of a load from the
    /// window state.
    /// </summary>
    public class LoadContentHelper
    {
        private SoapManager _soapManager;
        private ShareSoapHandler _shareSoapHandler;
        /// <summary>
        /// Used for current-folder search when universal search is not supported.
        /// </summary>
        private StorageSoapHandler _storageSoapHandler;
        private SearchSoapHandler _searchSoapHandler;
        private HistorySoapHandler _historySoapHandler;
        private TrackChangesSoapHandler _trackChangesSoapHandler;
        /// <summary>
        /// Gives the per-mode loader that decides whether the share-approval section appears under
        /// the Shared root.
        /// </summary>
        private SharedFilesLoaderFactory _sharedFilesLoaderFactory;
        private readonly ILoginStatusProvider sLoginStatusProvider;
        private readonly IDriveFilesApi _driveFilesApi;
        private readonly IFavoritesApi _favoritesApi;
        private readonly IHistoryApi _historyApi;
        private readonly IMonitorApi _monitorApi;
        private readonly ICheckedOutApi _checkedOutApi;
        private readonly IRecycleBinApi _recycleBinApi;
        private readonly ISearchApi _searchApi;
        /// <summary>
        /// Decides whether cached listings are used, and reads and writes one cached listing per
        /// folder.
        /// </summary>
        private readonly FilesCacheService _filesCacheService;
        /// <summary>
        /// Shared with the rest of the window; these methods set the file list, selection, search
        /// flags, shared-panel state and history through it.
        /// </summary>
        private readonly MainWindowState sMainWindowState;

        public LoadContentHelper(SoapManager soapManager, 
            ShareSoapHandler shareSoapHandler,
            StorageSoapHandler storageSoapHandler,
            SearchSoapHandler searchSoapHandler,
            HistorySoapHandler historySoapHandler, 
            TrackChangesSoapHandler trackChangesSoapHandler,
            SharedFilesLoaderFactory sharedFilesLoaderFactory,
            ILoginStatusProvider loginStatusProvider,
            FilesCacheService filesCacheService,
            IDriveFilesApi driveFilesApi,
            IFavoritesApi favoritesApi,
            IHistoryApi historyApi,
            IMonitorApi monitorApi,
            ICheckedOutApi checkedOutApi,
            IRecycleBinApi recycleBinApi,
            ISearchApi searchApi,
            MainWindowState mainWindowState)
        {
            _soapManager = soapManager;
            _shareSoapHandler = shareSoapHandler;
            _storageSoapHandler = storageSoapHandler;
            _searchSoapHandler = searchSoapHandler;
            _historySoapHandler = historySoapHandler;
            _trackChangesSoapHandler = trackChangesSoapHandler;
            _sharedFilesLoaderFactory = sharedFilesLoaderFactory;
            sLoginStatusProvider = loginStatusProvider;
            _driveFilesApi = driveFilesApi;
            _favoritesApi = favoritesApi;
            _historyApi = historyApi;
            _monitorApi = monitorApi;
            _checkedOutApi = checkedOutApi;
            _recycleBinApi = recycleBinApi;
            _searchApi = searchApi;
            _filesCacheService = filesCacheService;
            sMainWindowState = mainWindowState;

            // The three section nodes are built on first use, as children of the shared root, and
            // then stay the same instances for this helper's lifetime, so reloads of the Shared
            // root re-add the same objects. The default Lazy mode runs each factory once even when
            // first reached from worker threads.
            sShareApprovalPendingFolderItem = new Lazy<SharedFolderItem>(() =>
                new SharedFolderItem(sStringShareApprovalPending, SharedFolderItemType.ShareApprovalPending) { Parent = sMainWindowState.sSharedRoot.Value, TaskFactory = sMainWindowState.thumbnailsTaskFactory });
            sManagedFoldersFolder = new Lazy<SharedFolderItem>(() =>
                new SharedFolderItem(sStringManagedFolders, SharedFolderItemType.ManagedFolders) { Parent = sMainWindowState.sSharedRoot.Value, TaskFactory = sMainWindowState.thumbnailsTaskFactory });
            sFileRequestsItem = new Lazy<SharedFolderItem>(() =>
                new SharedFolderItem(sStringFileRequests, SharedFolderItemType.FileRequest) { Parent = sMainWindowState.sSharedRoot.Value, TaskFactory = sMainWindowState.thumbnailsTaskFactory });
        }

        /// <summary>
        /// Read from the application resources on every access; the "as string" cast gives null
        /// when the key is missing or holds a non-string.
        /// </summary>
        static string sStringShareApprovalPending => Application.Current.Resources["StringPending"] as string;
        static string sStringManagedFolders => Application.Current.Resources["StringManagedFolders"] as string;
        static string sStringFileRequests => Application.Current.Resources["StringFileRequests"] as string;
        private Lazy<SharedFolderItem> sShareApprovalPendingFolderItem;
        private Lazy<SharedFolderItem> sManagedFoldersFolder;
        private Lazy<SharedFolderItem> sFileRequestsItem;

        /// <summary>
        /// Loads one folder's listing into its tree children and, if IsCurrent and not cancelled,
        /// into the main file list. IsLoadFromBackend skips the cache and goes to the server;
        /// IsCurrent false refreshes only the folder's own Folders and Files. The shown code
        /// returns true on every path that completes; exceptions from the fetch propagate to the
        /// caller.
        /// </summary>
        public async Task<bool> LoadFolderContent(FolderItem folderItem, List<StorageItem> selectItems, CancellationToken cancelToken, bool IsLoadFromBackend = false, bool IsCurrent = true)
        {
            var trace = new List<KeyValuePair<DateTime, string>>();
            // True only when this call fetched a server listing; it gates the cache write and the
            // overlay pass at the end.
            bool IsLoadedFromBackend = false;

            // filesList holds every item for the main list, folders the subfolders for the tree,
            // files2 the plain files. They are concurrent bags because ProcessFile fills them from
            // Parallel.ForEach.
            var filesList = new ConcurrentBag<StorageItem>();
            var folders = new ConcurrentBag<FolderItem>();
            var files2 = new ConcurrentBag<FileItem>();

            // The fetch and conversion run on a pool thread. The lambda captures these locals, so
            // when it replaces filesList or folders with cached content, the code after the await
            // sees the new bags.
            await Task.Run(async () =>
            {
                // Polls every 500 ms until the app reports initialized; there is no timeout and
                // the cancel token is not checked here.
                while (!App.Instance.IsInitialized)
                {
                    await Task.Delay(500);
                }

                folderItem.GetStorageItemPath(out var path, out var siteUrl);

                Logger.Info("Calling GetFiles, IsOnline - {0}...", sMainWindowState.IsOnline);

                List<ESFileInfo> files = null;
                // Four sources: online recycle bin, online cache, online server, offline local
                // files. Offline in recycle bin mode fetches nothing, so files stays null and the
                // folder ends up empty.
                if (sMainWindowState.IsOnline)
                {
                    if (sMainWindowState.IsRecycleBinMode)
                    {
                        trace.Add(new KeyValuePair<DateTime, string>(DateTime.Now, "calling GetRecycleBinItems"));

                        var result = await _recycleBinApi.GetRecycleBinItems(siteUrl);

                        // A null result leaves files null and nothing is processed. The cast makes
                        // the recycle-bin records go through the same ESFileInfo path, where
                        // ProcessFile picks them out by runtime type.
                        files = result?.Result.Select(f => (ESFileInfo)f).ToList();

                        trace.Add(new KeyValuePair<DateTime, string>(DateTime.Now, "finished GetRecycleBinItems"));
                    }
                    else
                    {
                        List<StorageItem> cacheFilesList = null;

                        // The cache is read only when it is enabled and the caller did not force a
                        // server load.
                        if (_filesCacheService.IsUseFilesCache && !IsLoadFromBackend) // если результаты отображаются из кэша
                        {
                            cacheFilesList =
                                _filesCacheService.LoadFilesCacheFromDb(folderItem);

                            // Null means no cached entry and sends control to the server branch
                            // below; a non-null but empty list counts as a hit, so no server call
                            // is made.
                            if (cacheFilesList != null)
                            {
                                filesList = new ConcurrentBag<StorageItem>(cacheFilesList);
                                folders = new ConcurrentBag<FolderItem>(cacheFilesList.Where(c => c.IsFolder).Cast<FolderItem>());

                                await Task.Delay(100);
                            }
                        }

                        // Example: cache on, not forced, cache hit, so this branch is skipped,
                        // IsLoadedFromBackend stays false, and neither the cache write nor the
                        // overlay pass runs. Cache miss or forced load: the server is called and
                        // both follow.
                        if (IsLoadFromBackend || cacheFilesList == null) // если загружается с сервера
                        {
                            trace.Add(new KeyValuePair<DateTime, string>(DateTime.Now, "calling GetFiles"));

                            IsLoadedFromBackend = true;
                            var result = await _driveFilesApi.GetFiles(siteUrl, path);

                            files = result.Files.ToList();

                            trace.Add(new KeyValuePair<DateTime, string>(DateTime.Now, "finished GetFiles"));
                        }

                        cacheFilesList = null;
                    }
                }
                else
                {
                    if (!sMainWindowState.IsRecycleBinMode)
                    {
                        // The folder's URL plus the storage path separator, e.g. "Drive/Docs" with
                        // "/" gives "Drive/Docs/"; passed on as the filter for the offline
                        // listing.
                        var pathFilter = folderItem.FileUrl +
                                         folderItem.Root.StorageInfo.PathSeparator;

                        var localPath = sMainWindowState.RootPath;

                        // The local sync root and the site/path pair from GetStorageItemPath
                        // locate the folder's local copy.
                        files = OfflineModeUtil.GetFiles(localPath, Path.Combine(siteUrl,
                            path), pathFilter);
                    }
                }

                // Files is null after a cache hit, for offline recycle bin mode, or for a null
                // recycle-bin result; the bags then keep the cached content or stay empty.
                if (files != null)
                {
                    Logger.Info("Start processing files (with overlays)...");

                    trace.Add(new KeyValuePair<DateTime, string>(DateTime.Now, "starting process files"));

                    // Not search mode, so no intermediate folders are built and every item is
                    // parented to folderItem.
                    ProcessGetFilesList(files, folderItem, folders, files2, filesList, false, null);

                    trace.Add(new KeyValuePair<DateTime, string>(DateTime.Now, "finished process files"));
                    Logger.Info("Finish processing files (with overlays)...");
                }
            });

            // The folder gets its subfolders and files (the folder tree and FilesOverwriteDialogState
            // read them). The open folder's list shows the content, unless a later navigation has
            // cancelled this load (CancelCacheRefresh), which would show another folder's content.
            folderItem.Folders.Clear();
            // Bag order depends on thread timing, so the tree children are sorted by title,
            // ignoring case in the current culture.
            folders.OrderBy(f => f.Title, StringComparer.CurrentCultureIgnoreCase).ToList().ForEach(folderItem.Folders.Add);
            // A drive whose storage has a recycle bin offers it as its first folder, where
            // NavigateToItem and CancelSearchInStorage look for it.
            if (folderItem is RootItem driveItem && driveItem.StorageInfo?.IsRecycleBinSupported == true)
                folderItem.Folders.Insert(0, new RecycleBinRootItem() { Parent = folderItem });
            folderItem.Files.Clear();
            // Files are sorted the same way as folders so the tree view is stable across reloads.
            files2.OrderBy(f => f.Title, StringComparer.CurrentCultureIgnoreCase).ToList().ForEach(folderItem.Files.Add);
            // The folder's own children are updated even when cancelled or not current; only the
            // main list, the recycle bin state and the selection depend on this check.
            if (IsCurrent && !cancelToken.IsCancellationRequested)
            {
                ShowFilesList(filesList);
                if (sMainWindowState.IsRecycleBinMode)
                    sMainWindowState.RecycleBinState.SetFiles(filesList.OfType<RecycleBinItem>());
                // Runs after ShowFilesList because the selection is matched against the new
                // FilesList.
                SelectStorageItems(selectItems);
            }

            // A server listing is what the files cache shows next time (when the cache is on).
            if (IsLoadedFromBackend)
                _filesCacheService.SaveFilesCacheToDb(folderItem.FileUrl, filesList.ToList());

            // The lambda reads FilesList when it runs, not when it is queued, and the load returns
            // without waiting for it.
            if (IsLoadedFromBackend)
                _ = Task.Run(() => ProcessOverlays(sMainWindowState.FilesList));

            return true;
        }

        /// <summary>
        /// Shows the items in the main window's file list, folders first, each by title.
        /// </summary>
        private void ShowFilesList(IEnumerable<StorageItem> items)
        {
            // OrderBy on "not a folder" puts false (folders) before true (everything else); ThenBy
            // orders each group by title. Example: folder "B", file "a.doc", folder "a" gives "a",
            // "B", "a.doc".
            sMainWindowState.FilesList = new ObservableCollection<StorageItem>(items.OrderBy(f => !(f is FolderItem)).ThenBy(f => f.Title, StringComparer.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Maps the requested items to the list's own instances by title, ignoring case with
        /// invariant rules. SingleOrDefault throws if two items in the list share a title that
        /// differs only in case.
        /// </summary>
        private void SelectStorageItems(List<StorageItem> selectItems)
        {
            // A null or empty request leaves ItemsToSelect as it was.
            if (selectItems != null && selectItems.Count > 0)
            {
                var selItems = new List<object>();
                foreach (var selItem in selectItems)
                {
                    var item = sMainWindowState.FilesList.SingleOrDefault(f => f.Title.Equals(selItem.Title, StringComparison.InvariantCultureIgnoreCase));

                    if (item != null)
                    {
                        selItems.Add(item);
                    }
                }

                // Requested titles missing from the list are dropped; if none match, an empty list
                // is assigned.
                sMainWindowState.ItemsToSelect = selItems;
            }
        }

        /// <summary>
        /// A FilesSortModeType value changes the sort type and keeps the direction; a
        /// ListSortDirection value changes the direction and keeps the type. Any other value leaves
        /// the mode unchanged. A new FilesSortMode is assigned each time rather than the old one
        /// being edited.
        /// </summary>
        private void ChangeFilesSortMode(object modeValue)
        {
            if (modeValue is FilesSortModeType)
            {
                sMainWindowState.FilesSortMode = new FilesSortMode
                {
                    Type = (FilesSortModeType) modeValue,
                    SortDirection = sMainWindowState.FilesSortMode.SortDirection
                };
            }
            else if (modeValue is ListSortDirection)
            {
                sMainWindowState.FilesSortMode = new FilesSortMode
                {
                    Type = sMainWindowState.FilesSortMode.Type,
                    SortDirection = (ListSortDirection) modeValue
                };
            }
        }

        /// <summary>
        /// For each item, refreshes its overlay icon, re-sends the selection if the item is
        /// selected, shows a thumbnail for supported extensions, and for synced files copies local
        /// times and size from disk. Each item has its own try, so one failure is logged and the
        /// other items go on.
        /// </summary>
        public void ProcessOverlays(IEnumerable<StorageItem> filesList)
        {
            try
            {
                // Example: a setting of "jpg;PNG" gives [".jpg", ".png"]; a null setting gives an
                // empty list, so no thumbnails are shown.
                var thumbnailsExtList = (GalsaRio.Common.Config.SettingsBase<Config.Configuration>.Instance.UserSettings.ThumbnailSupportedExtensions ?? "")
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .ToList().ConvertAll(e => "." + e.ToLower());

                // запускаем асинхронно получение оверлэев, чтобы не блокировать UI
                Parallel.ForEach(filesList, async f =>
                {
                    try
                    {
                        await f.UpdateOverlayIcon(false);

                        // обновлять свойства вьюмодели если ячейка выделена
                        if (sMainWindowState.SelectedFiles.Contains(f))
                        {
                            // The whole selection is passed again so that properties derived from
                            // it see the item's new overlay state.
                            sMainWindowState.SelectedFilesChangedExecute(sMainWindowState.SelectedFiles);
                        }

                        // The extension is taken from the title and lowercased before comparison,
                        // so "Photo.JPG" matches ".jpg".
                        if (f is FileItem && thumbnailsExtList.Contains(System.IO.Path.GetExtension(f.Title).ToLower()))
                        {
                            f.PreviewImage.ShowThumbnail();
                        }

                        var currentPath = sMainWindowState.RootPath;

                        // For synced files whose local copy exists under the sync root, the local
                        // last-write time, creation time and length replace the displayed values.
                        // The Server* properties are left alone.
                        if (f is FileItem && f.IsSynced)
                        {
                            var fileInfo = new FileInfo(Path.Combine(currentPath, f.RelativePath));
                            if (fileInfo.Exists)
                            {
                                f.Modified = fileInfo.LastWriteTime;
                                f.Created = fileInfo.CreationTime;
                                f.Size = fileInfo.Length;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Warn(e);
                    }
                });
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// In search mode a createdFolders bag always exists, so every parallel ProcessFile call
        /// shares one set of intermediate folders. The root is read once here instead of once per
        /// record.
        /// </summary>
        private void ProcessGetFilesList(List<ESFileInfo> fileList, FolderItem folderItem, ConcurrentBag<FolderItem> folders, ConcurrentBag<FileItem> files, ConcurrentBag<StorageItem> filesList, bool isSearchMode, ConcurrentBag<FolderItem> createdFolders)
        {
            try
            {
                var folder = folderItem;
                var rootItem = folder?.Root;
                var _createdFolders = createdFolders;

                if (isSearchMode && _createdFolders == null)
                {
                    _createdFolders = new ConcurrentBag<FolderItem>();
                }

                Parallel.ForEach(fileList, (f) =>
                {
                    ProcessFile(f, folder, rootItem, folders, files, filesList, _createdFolders, isSearchMode);
                });
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Converts one record into a RecycleBinItem, FolderItem or FileItem and adds it to the
        /// bags. In search mode it first walks or builds the folder chain between the search folder
        /// and the hit so the item gets a proper parent.
        /// </summary>
        private void ProcessFile(ESFileInfo f, FolderItem folderItem, RootItem rootItem, ConcurrentBag<FolderItem> folders, ConcurrentBag<FileItem> files, ConcurrentBag<StorageItem> filesList, ConcurrentBag<FolderItem> _createdFolders, bool isSearchMode)
        {
            var folder = folderItem;

            var storageInfo = rootItem?.StorageInfo;

            if (isSearchMode)
            {

                // Hits can come from any drive, so the search root is replaced per hit by the
                // drive that owns it.
                if (sMainWindowState.IsAllDrivesSearchMode)
                {
                    // In all-drives search the parent is the first My or Shared drive root whose
                    // URL prefixes the hit's server path. A hit under no listed drive is left out.
                    var root = sMainWindowState.FoldersTree.FirstOrDefault(r =>
                        (r.Type == RootItemType.Storage || r.Type == RootItemType.SharedStorage) &&
                        f.ServerPath.StartsWith(r.StorageInfo?.Url));
                    if (root == null)
                    {
                        return;
                    }

                    folder = root;
                    storageInfo = root.StorageInfo;
                }

                string relativePath = null;
                // The search folder's URL is given a trailing separator, e.g. "Drive/Docs" becomes
                // "Drive/Docs/", so the prefix test below cannot match a sibling such as
                // "Drive/Docs2".
                var rootServerPath = folder.FileUrl;

                if (!rootServerPath.EndsWith(storageInfo.PathSeparator))
                {
                    rootServerPath += storageInfo.PathSeparator;
                }

                // Example: hit "Drive/Docs/A/B/x.txt" under "Drive/Docs/" gives relative path
                // "A/B/x.txt". A hit outside the folder, or a folder without a URL, is resolved
                // from the storage URL instead, with the chain starting at the rootItem passed in.
                if (!string.IsNullOrEmpty(folder.FileUrl) && f.ServerPath.StartsWith(rootServerPath))
                {
                    relativePath = f.ServerPath.Substring(rootServerPath.Length);
                }
                else
                {
                    relativePath = f.ServerPath.Substring(storageInfo.Url.Length);
                    folder = rootItem;
                    rootServerPath = storageInfo.Url;
                }

                // Example: "A/B/x.txt" gives ["A", "B", "x.txt"]. The loop stops before the last
                // part, which is the hit itself.
                var parts = relativePath.Split(storageInfo.PathSeparator.ToCharArray(),
                    StringSplitOptions.RemoveEmptyEntries);

                for (var i = 0; i < parts.Length - 1; i++)
                {
                    var serverPath = rootServerPath + parts[i];
                    // Looks first among the folder's existing tree children by title, then among
                    // folders created by this search by full URL, and creates a folder only if
                    // both miss.
                    var fold = folder?.Folders.SingleOrDefault(p =>
                        p.Title.Equals(parts[i], StringComparison.InvariantCultureIgnoreCase));
                    if (fold == null)
                    {
                        fold = _createdFolders.FirstOrDefault(c =>
                            c.FileUrl.Equals(serverPath, StringComparison.InvariantCultureIgnoreCase));
                    }
                    if (fold == null)
                    {
                        // Intermediate folders come with no server data, so their times are set to
                        // now and their share and purge flags are copied from the hit under them.
                        fold = new FolderItem(parts[i])
                        {
                            Parent = folder,
                            Modified = DateTime.Now,
                            Created = DateTime.Now,
                            ServerModified = DateTime.Now,
                            ServerCreated = DateTime.Now,

                            IsShared = f.IsShared,
                            IsSharedAsDrive = f.IsSharedAsDrive,
                            FileUrl = serverPath,
                            IsShareFolderSupported = sMainWindowState.IsShareFolderSupported,
                            IsPurging = f.IsPurging
                        };

                        // The lock makes the check and the add one step across the parallel
                        // workers; a ConcurrentBag alone would accept two folders with the same
                        // URL.
                        lock (_createdFolders)
                            if (_createdFolders.FirstOrDefault(c =>
                                    c.FileUrl.Equals(fold.FileUrl,
                                        StringComparison.InvariantCultureIgnoreCase)) == null)
                            {
                                _createdFolders.Add(fold);
                            }

                        // Re-read after the lock, so a worker that lost the race uses the instance
                        // another worker added instead of its own copy.
                        fold = _createdFolders.FirstOrDefault(c =>
                            c.FileUrl.Equals(serverPath, StringComparison.InvariantCultureIgnoreCase));
                    }
                    // Moves one level down, e.g. from "Drive/Docs/" to "Drive/Docs/A/", and makes
                    // the folder just found the parent for the next part.
                    rootServerPath = serverPath + storageInfo.PathSeparator;
                    folder = fold;
                }
            }

            // Server times arrive as Unix timestamps and are converted to local time for display.
            var modified = DateTimeUtil.DateTimeFromUnixTimestamp(f.ServerTime).ToLocalTime();
            var created = DateTimeUtil.DateTimeFromUnixTimestamp(f.ServerCreationTime).ToLocalTime();

            // The recycle-bin type is tested before IsFolder, so a deleted folder also becomes a
            // RecycleBinItem.
            if (f is RBFileInfo)
            {
                var item = (f as RBFileInfo);
                var result = new RecycleBinItem(f.FileName, f.IsFolder)
                {
                    Id = item.Id,
                    Parent = folder as FolderItem,
                    Modified = modified,
                    Created = created,
                    Size = f.ServerSize,
                    ServerModified = modified,
                    ServerCreated = created,
                    ServerSize = f.ServerSize,

                    IsShared = f.IsShared,
                    IsSharedAsDrive = f.IsSharedAsDrive,
                    VersionsCount = storageInfo?.IsVersionsSupported == true ? 1 : 0,
                    FileUrl = f.ServerPath,
                    CheckOutBy = f.CheckOutBy,
                    CheckedOutLock = f.CheckedOutLock,
                    ModifiedBy = f.ModifiedBy,

                    OwnerFullname = item.OwnerFullname,
                    DeleteTime = item.DeleteTime.ToLocalTime(),
                    Suffix = item.Suffix
                };

                // Recycle-bin items go only into the main list, never into the tree's folder or
                // file bags.
                filesList.Add(result);
            }
            else if (f.IsFolder)
            {
                var newFolder = new FolderItem(f.FileName)
                {
                    IsFolder = true,
                    Parent = folder as FolderItem,
                    Modified = modified,
                    ModifiedBy = f.ModifiedBy,

                    Created = created,
                    ServerModified = modified,
                    ServerCreated = created,

                    IsShared = f.IsShared,
                    IsSharedAsDrive = f.IsSharedAsDrive,
                    FileUrl = f.ServerPath,
                    IsShareFolderSupported = sMainWindowState.IsShareFolderSupported,
                    IsPurging = f.IsPurging,

                    FavoriteId = f.FavoriteId,
                    TrackChangesReferenceId = f.TrackChangesReferenceId,

                    WorkflowReferenceId = f.WorkflowReferenceId,
                    WorkflowPermissionReferenceId = f.WorkflowPermissionReferenceId
                };

                // A folder size is set only when the login supports folder sizes and the server
                // sent a positive size; otherwise Size keeps its default.
                if (sLoginStatusProvider.LoginFeatures.IsSupportFolderSize && f.ServerSize > 0)
                {
                    newFolder.ServerSize = f.ServerSize;
                    newFolder.Size = f.ServerSize;
                }

                // In search mode a folder can be both a hit and an intermediate folder of another
                // hit. The first instance stored for its URL is kept, so if the intermediate one
                // came first, this hit's own data is dropped in favour of it.
                if (isSearchMode)
                {
                    lock (_createdFolders)
                        if (_createdFolders.FirstOrDefault(c =>
                                c.FileUrl.Equals(newFolder.FileUrl,
                                    StringComparison.InvariantCultureIgnoreCase)) == null)
                        {
                            _createdFolders.Add(newFolder);
                        }

                    newFolder = _createdFolders.FirstOrDefault(c =>
                        c.FileUrl.Equals(f.ServerPath, StringComparison.InvariantCultureIgnoreCase));
                }

                // Folders go into both the tree bag and the main list bag.
                folders.Add(newFolder);

                filesList.Add(newFolder);
            }
            else
            {
                // Built like the recycle-bin item, plus tags, preview and online-edit flags.
                // IsCanPreview is true only when ViewSupportStatus is Supported.
                var file = new FileItem(f.FileName)
                {
                    Parent = folder as FolderItem,
                    Modified = modified,
                    Created = created,
                    Size = f.ServerSize,
                    ServerModified = modified,
                    ServerCreated = created,
                    ServerSize = f.ServerSize,

                    IsShared = f.IsShared,
                    IsSharedAsDrive = f.IsSharedAsDrive,
                    VersionsCount = storageInfo?.IsVersionsSupported == true ? 1 : 0,
                    FileUrl = f.ServerPath,
                    CheckOutBy = f.CheckOutBy,
                    CheckedOutLock = f.CheckedOutLock,
                    ModifiedBy = f.ModifiedBy,
                    ViewSupportStatus = f.ViewSupportStatus,

                    Tags = f.TagsString,

                    FavoriteId = f.FavoriteId,
                    TrackChangesReferenceId = f.TrackChangesReferenceId,

                    WorkflowReferenceId = f.WorkflowReferenceId,
                    WorkflowPermissionReferenceId = f.WorkflowPermissionReferenceId,

                    IsEditOnlineSuported = f.IsEditOnlineSupported,

                    IsCanPreview = f.ViewSupportStatus ==
                                   EsStorage.ViewSupportStatus.Supported
                };

                files.Add(file);

                filesList.Add(file);
            }
        }

        /// <summary>
        /// Loads a Shared node: sets the shared mode from the node type, gathers its folders and
        /// files, then makes the folders its tree children, stores the files on the node and in the
        /// shared panel, and starts thumbnails.
        /// </summary>
        public async Task LoadSharedContent(FolderItem folderItem)
        {
            // Null when the node is not a SharedFolderItem, as for the Shared root itself.
            var sharedFolderItem = folderItem as SharedFolderItem;
            var files = new List<SharedFileItem>();
            var folders = new List<FolderItem>();
            // Built the same way as in ProcessOverlays: lowercased extensions with a leading dot.
            var thumbnailsExtList = (GalsaRio.Common.Config.SettingsBase<Config.Configuration>.Instance.UserSettings.ThumbnailSupportedExtensions ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .ToList().ConvertAll(e => "." + e.ToLower());

            await Task.Run(async () =>
            {
                while (!App.Instance.IsInitialized)
                {
                    await Task.Delay(500);
                }

                var rootItem = folderItem.Root;

                // Used only for per-user nodes, whose mode follows the section above them.
                var parent = sharedFolderItem?.Parent as SharedFolderItem;

                if (rootItem != null)
                {
                    // The mode follows the node type. Any other type, the Shared root included
                    // (no SharedFolderItem, so sharedFolderItem is null), gives Unknown.
                    sMainWindowState.SharedFilesState.Mode = sharedFolderItem?.Type ==SharedFolderItemType.SharedIn 
                        ? SharedFilesMode.SharedIn 
                        : sharedFolderItem?.Type ==SharedFolderItemType.SharedOut 
                            ? SharedFilesMode.SharedOut 
                            : sharedFolderItem?.Type ==SharedFolderItemType.FileRequest
                                ? SharedFilesMode.UploadRequests 
                                : sharedFolderItem?.Type ==SharedFolderItemType.ManagedFolders
                                    ? SharedFilesMode.ManagedFolders 
                                    : sharedFolderItem?.Type ==SharedFolderItemType.ShareApprovalPending
                                        ? SharedFilesMode.ShareApprovalPending 
                                        : sharedFolderItem?.Type ==SharedFolderItemType.Shared
                                            ? SharedFilesMode.Shared
                                            : SharedFilesMode.Unknown;
                }

                sMainWindowState.SharedFilesState.IsShowUserColumn = false;

                // The mode tested here is the one just set, or, when the node has no root, the
                // mode left by an earlier load.
                if (folderItem is RootItem || 
                    sMainWindowState.SharedFilesState.Mode == SharedFilesMode.Shared ||
                    sMainWindowState.SharedFilesState.Mode == SharedFilesMode.SharedIn ||
                    sMainWindowState.SharedFilesState.Mode == SharedFilesMode.SharedOut ||
                    sMainWindowState.SharedFilesState.Mode == SharedFilesMode.ManagedFolders ||
                    sMainWindowState.SharedFilesState.Mode == SharedFilesMode.ShareApprovalPending ||
                    sMainWindowState.SharedFilesState.Mode == SharedFilesMode.UploadRequests)
                {
                    sMainWindowState.SharedFilesState.ParentItem = null;
                    sMainWindowState.SharedFilesState.IsActive = true;

                    // The user column is shown for Shared, ManagedFolders, SharedIn and SharedOut,
                    // but not for approval-pending or upload requests.
                    sMainWindowState.SharedFilesState.IsShowUserColumn =
                        sMainWindowState.SharedFilesState.Mode == SharedFilesMode.Shared ||
                        sMainWindowState.SharedFilesState.Mode == SharedFilesMode.ManagedFolders ||
                        sMainWindowState.SharedFilesState.Mode == SharedFilesMode.SharedIn ||
                        sMainWindowState.SharedFilesState.Mode == SharedFilesMode.SharedOut;

                    // The loader kept in the shared state for the current mode; it is used for
                    // section nodes but not for the Shared root.
                    var loader = sMainWindowState.SharedFilesState.Loader;

                    SharedFolderItem sharedFolder = null;

                    if (sMainWindowState.IsOnline)
                    {
                        if (folderItem is SharedRootItem)
                        {
                            //добавление всех нужных разделов на корневом уровне Shared
                            var _sharedRoot = folderItem as SharedRootItem;
                            // The root is no SharedFolderItem: its sections go into a new nameless
                            // holder on each load (as the loaders return theirs). The Lazy section
                            // items keep the same instances across reloads.
                            sharedFolderItem = new SharedFolderItem(null, SharedFolderItemType.Shared);

                            // The approval section is listed only when its loader finds at least
                            // one top-level folder. The loaded result serves only as this test,
                            // since sharedFolder is replaced by the holder further down.
                            if (sMainWindowState.IsSupportShareApproveWorkflow)
                            {
                                sharedFolder = await _sharedFilesLoaderFactory.GetSharedFilesLoader(
                                    SharedFilesMode.ShareApprovalPending).LoadTopLevelFolders(null);

                                if (sharedFolder?.SharedFolders?.Count > 0)
                                {
                                    sharedFolderItem.SharedFolders.Add(sShareApprovalPendingFolderItem.Value);
                                }
                            }

                            if (_sharedRoot.ShowSharedIn)
                            {
                                sharedFolderItem.SharedFolders.Add(sMainWindowState.sSharedInFolderItem.Value);
                            }

                            if (_sharedRoot.ShowSharedOut)
                            {
                                sharedFolderItem.SharedFolders.Add(sMainWindowState.sSharedOutFolderItem.Value);
                            }

                            // Online, the managed-folders section is always listed; the other
                            // sections depend on root flags or supported features.
                            sharedFolderItem.SharedFolders.Add(sManagedFoldersFolder.Value);

                            if (sMainWindowState.IsUploadRequestSupported)
                            {
                                sharedFolderItem.SharedFolders.Add(sFileRequestsItem.Value);
                            }

                            sharedFolder = sharedFolderItem;
                        }
                        else
                        {
                            // Example of the sort: "beta", "Alpha", "gamma" become "Alpha",
                            // "beta", "gamma", because both titles are lowercased before a
                            // culture-aware comparison.
                            sharedFolder = await loader.LoadTopLevelFolders(null);
                            var collect = new List<SharedFolderItem>(sharedFolder.SharedFolders);
                            sharedFolder.SharedFolders.Clear();

                            //сортировка папок по алфавиту
                            collect.Sort((sf1, sf2) => sf1.Title.ToLower().CompareTo(sf2.Title.ToLower()));
                            collect.ForEach(sf => { sharedFolder.SharedFolders.Add(sf); });
                        }
                    }
                    else
                    {
                        // offline
                        sharedFolder = new SharedFolderItem(null, sMainWindowState.SharedFilesState.Mode == SharedFilesMode.UploadRequests
                            ? SharedFolderItemType.FileRequest
                            : SharedFolderItemType.None);
                    }

                    if (sMainWindowState.SharedFilesState.Mode == SharedFilesMode.UploadRequests)
                    {
                        // request has only one (hidden) root with files
                        // no need to add folders, just files
                        files.AddRange(sharedFolder.SharedFiles);
                    }
                    else
                    {
                        folders.AddRange(sharedFolder.SharedFolders);

                        // The files of every gathered folder are added, so at the Shared root the
                        // list shows files from all its sections.
                        foreach (SharedFolderItem f in folders)
                        {
                            files.AddRange(f.SharedFiles);
                        }
                    }
                }
                else if (sharedFolderItem != null && sharedFolderItem.Parent is RootItem)
                {
                    //shared directory
                    sMainWindowState.SharedFilesState.ParentItem = null;

                    sMainWindowState.SharedFilesState.IsActive = true;

                    files.AddRange(sharedFolderItem.SharedFiles);
                    folders.AddRange(sharedFolderItem.SharedFolders);
                }
                else if (sharedFolderItem?.Type == SharedFolderItemType.SharedInOutUser)
                {
                    sMainWindowState.SharedFilesState.Mode = parent.Type == SharedFolderItemType.ManagedFolders
                        ? SharedFilesMode.ManagedFolders
                        : parent.Type == SharedFolderItemType.SharedIn
                            ? SharedFilesMode.SharedIn
                            : SharedFilesMode.SharedOut;

                    sMainWindowState.SharedFilesState.ParentItem = null;
                    sMainWindowState.SharedFilesState.IsActive = true;

                    //shared group user by date directory
                    files.AddRange(sharedFolderItem.SharedFiles);
                    folders.AddRange(sharedFolderItem.SharedFolders);
                }
            });

            // The node holds what was gathered: its folders in the tree, each under it (the Shared
            // root its sections, where RefreshSharedInOut looks for them; a section its user
            // folders, whose own loads read the section as their parent), and a section its files,
            // which the Shared root's list gathers from its sections.
            folderItem.Folders.Clear();
            // Each gathered folder's Parent is set to this node, which is what the per-user loads
            // read as their section.
            folders.ForEach(f => { f.Parent = folderItem; folderItem.Folders.Add(f); });
            // Only SharedFolderItem nodes keep their files; the Shared root itself does not store
            // them.
            if (folderItem is SharedFolderItem shared)
            {
                shared.SharedFiles.Clear();
                files.ForEach(shared.SharedFiles.Add);
            }

            // The shared panel shows the gathered files (as SharedFilesUCState.LoadFiles fills it).
            sMainWindowState.SharedFilesState.SharedFiles.Clear();
            files.ForEach(sMainWindowState.SharedFilesState.SharedFiles.Add);

            // Runs on the calling thread after the await; clears each file's selection and starts
            // thumbnails for supported extensions in parallel.
            Parallel.ForEach(files, f =>
            {
                f.IsSelected = false;
                if (f != null && thumbnailsExtList.Contains(System.IO.Path.GetExtension(f.FileTitle).ToLower()))
                {
                    f.PreviewImage.ShowThumbnail();
                }
            });
        }

        /// <summary>
        /// Replays a saved search from history: there is no folder or search text, only the stored
        /// results.
        /// </summary>
        public void LoadSearchContent(HistorySearchResultItem historySearchResultItem)
        {
            LoadSearchContent(null, null, historySearchResultItem);
        }

        /// <summary>
        /// Declared async void, so the caller gets control back at the first await and the list
        /// appears only when the search has finished.
        /// </summary>
        public async void LoadSearchContent(FolderItem folderItem, string searchText, HistorySearchResultItem historySearchResultItem = null)
        {
            var filesList = new ConcurrentBag<StorageItem>();

            // A history replay reuses the stored results and makes no server call.
            if (historySearchResultItem != null)
            {
                await Task.Run(() =>
                {
                    foreach (var item in historySearchResultItem.SearchResultItems)
                    {
                        filesList.Add(item);
                    }
                });
            }
            else
            {
                var rootItem = folderItem?.Root;
                var folders = new ConcurrentBag<FolderItem>();
                var files2 = new ConcurrentBag<FileItem>();
                // One createdFolders bag for the whole search, so intermediate folders shared by
                // several hits are built once.
                var createdFolders = new ConcurrentBag<FolderItem>();

                await Task.Run(async () =>
                {
                    while (!App.Instance.IsInitialized)
                    {
                        await Task.Delay(500);
                    }

                    sMainWindowState.IsStorageSearchMode = true;

                    List<ESFileInfo> files = null;

                    // A search mode other than these two leaves files null, and an empty list is
                    // shown.
                    if (sMainWindowState.SearchMode == SearchMode.SearchCurrentFolder)
                    {
                        sMainWindowState.IsAllDrivesSearch = false;

                        Logger.Info("Calling SearchInStorage...");

                        if (sMainWindowState.IsSupportUniversalSearch)
                        {
                            // A root searches from its top with an empty path; any other folder
                            // passes its path without the root part.
                            var path = folderItem is RootItem ? "" : (folderItem as FolderItem)?.FullPathWithTitleNoRoot;

                            // The universal search reads the search text from the window state,
                            // while the fallback below uses the searchText argument.
                            var result = await _searchApi.Search(sMainWindowState.SearchText, rootItem.Title, path);

                            files = result.Result.ToList();
                        }
                        else
                        {
                            files = _storageSoapHandler.SearchInStorage(rootItem.Title, folderItem.RelativeUrl, searchText, true);
                        }
                    }
                    else if (sMainWindowState.SearchMode == SearchMode.SearchAllDrives)
                    {
                        sMainWindowState.IsAllDrivesSearch = true;

                        Logger.Info("Calling " + sMainWindowState.GetSearchModeItem(sMainWindowState.SearchMode).Hint);

                        // Null drive and path search every drive. ProcessFile then picks the
                        // owning drive per hit.
                        var result = await _searchApi.Search(sMainWindowState.SearchText, null, null);

                        files = result.Result.ToList();
                    }

                    if (files != null)
                    {
                        Logger.Info("Start processing files (with overlays), count - {0}...", files.Count);
                        ProcessGetFilesList(files, folderItem, folders, files2, filesList, true, createdFolders);
                        Logger.Info("Finish processing files (with overlays)...");
                    }
                });
            }

            // The list is replaced with the results, or with an empty list when nothing was found
            // or the mode was not handled.
            ShowFilesList(filesList);

            // As in LoadFolderContent, overlays are refreshed in the background without being
            // awaited.
            _ = Task.Run(() => ProcessOverlays(sMainWindowState.FilesList));
        }

        /// <summary>
        /// History is newest-first and the selected entry is the current position. A new entry is
        /// inserted at index 0 unless the entry at the current position already has the same path
        /// and either no search is active or it holds the same search mode and text.
        /// </summary>
        public void AddHistoryItem(FolderItem folderItem, IEnumerable<StorageItem> searchResult = null)
        {
            //проверка на дубликат
            //файл не добавляется в историю, если успешно была сделана навигация по истории с помощью кнопок Вперед или Назад
            var index = sMainWindowState.HistoryItems.Count > 0 ? sMainWindowState.HistoryItems.ToList().FindIndex(h => h.IsSelected) : -1;

            if (index == -1)
            {
                index = 0;
            }

            // Null only when the history is empty; otherwise this is the selected entry, or the
            // first one when none is selected.
            var item = index < sMainWindowState.HistoryItems.Count ? sMainWindowState.HistoryItems[index] : null;
            var historySearchItem = item as HistorySearchResultItem;

            // Example: at "Docs" with empty search text, navigating to "Docs" again adds nothing.
            // Searching "report" in "Docs" adds an entry unless the current entry is a search with
            // the same mode and text.
            if (item != null && item.Path == folderItem.RelativePath &&
                (string.IsNullOrEmpty(sMainWindowState.SearchText) ||
                 (historySearchItem?.SearchModeItem.Id == sMainWindowState.SearchMode &&
                  sMainWindowState.SearchText.Equals(historySearchItem?.SearchModeItem.Text))))
            {
                //do nothing 
            }
            else
            {
                if (searchResult == null)
                {
                    sMainWindowState.HistoryItems.Insert(0, new HistoryItem
                    {
                        Name = folderItem.Title,
                        Path = folderItem.RelativePath,
                        IsSelected = true,
                        IsVisible = true,
                        FolderItem = folderItem,
                    });
                }
                else
                {
                    // The label names the breadcrumb title for all-drives search and the folder
                    // title otherwise, e.g. "Docs (search: report)".
                    string path = sMainWindowState.SearchMode == SearchMode.SearchAllDrives
                        ? sMainWindowState.Breadcrumbs.Title
                        : folderItem.Title;
                    var searchModeItem = new SearchModeItem()
                    {
                        Id = sMainWindowState.SearchMode,
                        Text = sMainWindowState.SearchText
                    };

                    sMainWindowState.HistoryItems.Insert(0, new HistorySearchResultItem()
                    {
                        Name = string.Format("{0} (search: {1})", path, sMainWindowState.SearchText),
                        Path = folderItem.RelativePath,
                        IsSelected = true,
                        IsVisible = true,
                        FolderItem = folderItem,
                        SearchResultItems = searchResult,
                        SearchModeItem = searchModeItem
                    });
                }

                // Starts at 1 because the new entry at index 0 is the only one that stays
                // selected.
                for (var i = 1; i < sMainWindowState.HistoryItems.Count; i++)
                {
                    sMainWindowState.HistoryItems[i].IsSelected = false;
                }
            }

            // Runs even when nothing was added, so visibility and button states always match the
            // list.
            UpdateHistoryItems();
        }

        /// <summary>
        /// Shows the selected entry and the entries up to nine places on either side of it, and
        /// sets the history button states. Example: with the selected entry at index 12, entries 3
        /// to 21 are visible and forward is enabled.
        /// </summary>
        public void UpdateHistoryItems()
        {
            bool isCanHistoryForward = false;
            if (sMainWindowState.HistoryItems.Count > 0)
            {
                var index = sMainWindowState.HistoryItems.ToList().FindIndex(h => h.IsSelected);
                if (index != -1)
                {
                    sMainWindowState.HistoryItems[index].IsVisible = true;

                    for (var i = index - 1; i >= 0; i--)
                    {
                        sMainWindowState.HistoryItems[i].IsVisible = index - i < 10;
                    }

                    for (var i = index + 1; i < sMainWindowState.HistoryItems.Count; i++)
                    {
                        sMainWindowState.HistoryItems[i].IsVisible = i - index < 10;
                    }

                    isCanHistoryForward = index > 0;
                }
            }

            // Back is enabled whenever there are at least two entries, whatever the position;
            // forward only when the selected entry is not the newest.
            sMainWindowState.IsCanHistoryBack = sMainWindowState.HistoryItems.Count > 1;
            sMainWindowState.IsCanHistoryForward = isCanHistoryForward;
            sMainWindowState.IsCanHistoryList = sMainWindowState.HistoryItems.Count > 0;
        }

        /// <summary>
        /// A null result keeps the history view's previous content. The Select is lazy, so the
        /// wrappers are built when SetFiles enumerates them.
        /// </summary>
        public async Task LoadHistoryContent(FolderItem folderItem)
        {
            var result = await _historyApi.GetHistoryItems();

            if (result == null)
            {
                Logger.Warn("Not success");

                return;
            }

            var filesList = result.Result.Select(f => new HistoryFileInfoEx(f));
            sMainWindowState.HistoryState.SetFiles(filesList);

            Logger.Info("Finish processing files ...");
        }

        public async Task LoadWatchesContent(FolderItem folderItem)
        {
            var result = await _monitorApi.GetMonitorItems();

            if (result == null)
            {
                Logger.Warn("Not success");

                return;
            }

            // Each watched entry gets a StorageItem built from its URL and folder flag, so it can
            // be placed in a folder tree.
            sMainWindowState.WatchesState.SetFiles(result.Result.Select(f => new WatchesItemEx(f, BuildStorageItem(f.fileUrl, f.isDirectory))));
        }

        public async Task LoadFavouritesContent(FolderItem folderItem)
        {
            var result = await _favoritesApi.GetFavoriteItems();

            if (result == null)
            {
                Logger.Warn("Not success");

                return;
            }

            // Same pattern as watches: a null result keeps the previous content, otherwise each
            // favourite is wrapped with a StorageItem built from its URL.
            sMainWindowState.FavouritesState.SetFiles(result.Result.Select(f => new FavouriteItemEx(f, BuildStorageItem(f.URL, f.IsFolder))));
        }

        public async Task LoadCheckedOutContent(FolderItem folderItem)
        {
            var result = await _checkedOutApi.GetCheckedOutItems();

            if (result == null)
            {
                Logger.Warn("Not success");

                return;
            }

            // Checked-out entries are always built as files.
            sMainWindowState.CheckedOutState.SetFiles(result.Result.Select(f => new CheckedOutItemEx(f, BuildStorageItem(f.Url, false))));
        }

        /// <summary>
        /// Builds a file or folder item from a full URL under a new RootItem for the site
        /// configured for that URL. The title is the text after the last separator, e.g.
        /// "Drive/Docs/a.txt" with "/" gives "a.txt"; with no separator (and a one-character
        /// separator) the whole URL becomes the title. FindParentFolder gives the parent, creating
        /// folders when isCreateFolders is set. Each call makes its own root, so items from
        /// separate calls share no tree.
        /// </summary>
        public static StorageItem BuildStorageItem(string itemUrl, bool isFolder, bool isCreateFolders = true, bool isShareFolderSupported = false)
        {
            var site = SettingsBase<Config.Configuration>.Instance.GetSiteByUrl(itemUrl);

            var title = itemUrl.Substring(itemUrl.LastIndexOf(site.PathSeparator) + site.PathSeparator.Length);

            var root = new RootItem(site);

            StorageItem storageItem;

            if (!isFolder)
            {
                storageItem = new FileItem(title)
                {
                    FileUrl = itemUrl,
                    IsFolder = isFolder
                };
            }
            else
            {
                storageItem = new FolderItem(title)
                {
                    FileUrl = itemUrl,
                    IsFolder = isFolder
                };
            }

            var parent = FolderItem.FindParentFolder(storageItem, root, isCreateFolders, isShareFolderSupported);

            storageItem.Parent = parent;

            return storageItem;
        }
    }
}
