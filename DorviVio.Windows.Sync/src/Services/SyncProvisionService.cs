/*
 * Applies a list of remote storage changes (add, change, delete, rename) to the locally configured
 * storages, and keeps the on-disk folders, the downloads database and two storage handlers in
 * step. ApplyChangesSites works through the change list from the front and sends each item to a
 * helper. The helpers find the matching local entry through FindStorage, edit a working copy of
 * the configured storage list and re-register the entry with the SOAP handler and the drives
 * provider. After the loop the working list is written back to configuration, and a
 * StoragesChangedMessage is broadcast if anything was processed. Renames move the local folder and
 * rewrite database paths; deletes purge database rows and remove the folder, whose path
 * GetSitePath keeps inside the root path.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common;
using System.Data.Entity;
using GalsaRio.Common.Config;
using DorviVio.Windows.Common.Config;
using Microsoft.Extensions.Logging;
using DorviVio.Windows.Common.Wpf.Messages;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.Sync.Messages;
using GalsaRio.Log;

namespace DorviVio.Windows.Sync.Services
{
    public class SyncProvisionService
    {
        private StorageSoapHandler _storageSoapHandler;
        private IMessenger _messenger;
        private IDbContextHelper _dbContextHelper;
        private CommonService _commonService;
        private IApiDrivesProvider _apiDrivesProvider;
        private IApiVersionProvider _apiVersionProvider;

        private string RootPath
        {
            get
            {
                return _commonService.RootPath;
            }
        }

        /// <summary>
        /// Resolved through the helper on every access; methods that make several database calls
        /// copy it to a local variable first.
        /// </summary>
        private DownloadsDbContext DownloadsDb
        {
            get
            {
                return _dbContextHelper.DownloadsDb();
            }
        }

        public SyncProvisionService(StorageSoapHandler storageSoapHandler, IMessenger messenger, IDbContextHelper dbContextHelper, CommonService commonService,
            IApiDrivesProvider apiDrivesProvider, IApiVersionProvider apiVersionProvider)
        {
            this._storageSoapHandler = storageSoapHandler;
            this._messenger = messenger;
            this._dbContextHelper = dbContextHelper;
            this._commonService = commonService;
            this._apiDrivesProvider = apiDrivesProvider;
            this._apiVersionProvider = apiVersionProvider;
        }

        /// <summary>
        /// Returns remoteName unchanged unless it is already used as a configured storage Name or
        /// as a folder directly under the root path; in that case it appends a suffix and checks
        /// again until both tests pass. addIndex starts at 1 and is pre-incremented, so the first
        /// numeric suffix is 2: with "Docs" taken, the result is "Docs 2". Shared storages with a
        /// non-empty ownerName get " (owner)" appended instead; each call in this class passes an
        /// empty owner name.
        /// </summary>
        private string FindStorageName(string remoteName, bool isShared, string ownerName, List<StorageSettings> spSites)
        {
            var res = remoteName;

            var addOwnerName = false;
            var addIndex = 1;
            while (spSites.Exists(s => s.Name == res) || Directory.Exists(Path.Combine(RootPath, res)))
            {
                if (isShared && !string.IsNullOrEmpty(ownerName) && !addOwnerName)
                    res = $"{res} ({ownerName})";
                else
                    res = $"{res} {++addIndex}";
            }

            return res;
        }

        /// <summary>
        /// Propagate site updates to locally stored Sites and save updated list to Config.
        /// </summary>
        public void ApplyChangesSites(List<StorageChangeInfo> _changedSites)
        {
            // Passing null for the error list means failures are only logged, and the
            // not-processed summary in the main overload's finally block is written.
            ApplyChangesSites(_changedSites, null);
        }

        /// <summary>
        /// Propagate site updates to locally stored Sites and save updated list to Config.
        /// </summary>
        public void ApplyChangesSites(List<StorageChangeInfo> _changedSites, List<string> _errorSites)
        {
            // Used only for the counts and log lines in the finally block.
            List<StorageChangeInfo> notDoneChanges = new List<StorageChangeInfo>();
            var config = Configuration.Instance;
            var initialCount = 0;
            try
            {
                // Returning here still runs the finally block, so an empty list with no reported
                // errors still clears Upgrade810FirstRun.
                if (_changedSites.Count == 0)
                    return;

                initialCount = _changedSites.Count;

                this.LogI("Start. config.SpSites.Count: " + config.Storages.Count);
                this.LogI("ChangedSites.Count: " + _changedSites.Count);

                // Changes are applied to this copy of the configured list, which replaces
                // config.Storages in one update after the loop; if an exception escapes the loop,
                // that update is skipped.
                var spSites = new List<StorageSettings>(config.Storages);

                var processedCount = 0;

                // Each pass handles the first item, and the finally below removes it whether it
                // succeeded or failed. The loop therefore consumes the caller's list, and one bad
                // change cannot stall it.
                while (_changedSites.Count > 0)
                {
                    StorageChangeInfo chSite = _changedSites[0];

                    try
                    {
                        this.LogI("ChangedDrive: Action - {0}, Id - {1}, IsShared - {2}, Name - {3}, OldName - {4}", chSite.Action, chSite.Id, chSite.IsShared, chSite.NewSiteName, chSite.OldSiteName);
                        this.LogI(" - {0}", chSite);

                        // processedCount grows only when a change touched a local entry; Change,
                        // Delete and Rename items that find no match are skipped without being
                        // recorded as not done.
                        if (chSite.Action == StorageChangeAction.Add)
                        {
                            ApplyChangesSites_Add(spSites, chSite);

                            processedCount++;
                        }
                        else if (chSite.Action == StorageChangeAction.Change)
                        {
                            if (ApplyChangesSites_Change(spSites, chSite, config.Upgrade810FirstRun))
                                processedCount++;
                        }
                        else if (chSite.Action == StorageChangeAction.Delete)
                        {
                            if (ApplyChangesSites_Delete(spSites, chSite))
                                processedCount++;
                        }
                        else if (chSite.Action == StorageChangeAction.Rename)
                        {
                            try
                            {
                                StorageSettings dbSite = FindStorage(chSite.Id, chSite.StorageSpaceId, chSite.IsShared, chSite.NewSiteName, spSites);
                                this.LogI(" -- {0}", dbSite);

                                if (dbSite != null)
                                {
                                    // A new unique local name is picked only when the remote name
                                    // actually changed; otherwise the incoming name is reused. The
                                    // folder and database rename runs when the local name or the
                                    // URL differs, and a failure there throws into the catch below
                                    // before any field is updated.
                                    string newLocalName = chSite.NewSiteName != dbSite.RemoteName ? FindStorageName(chSite.NewSiteName, chSite.IsShared, "", spSites) : chSite.NewSiteName;
                                    if (!dbSite.Name.Equals(newLocalName) || !dbSite.Url.Equals(chSite.Url))    //If it is completely another place with same name we don't need rename
                                        RenameSite(dbSite.Name, newLocalName, dbSite.Url, chSite.Url);

                                    // Both handlers are removed under the current Name before Name
                                    // is reassigned below, then re-added from the updated entry.
                                    _storageSoapHandler.RemoveStorage(dbSite.Name);
                                    _apiDrivesProvider.RemoveStorage(dbSite.Name);

                                    dbSite.Id = chSite.Id;
                                    dbSite.Access = chSite.Access;
                                    dbSite.CheckOutSupported = chSite.IsCheckOutSupported;
                                    dbSite.IsShared = chSite.IsShared;
                                    dbSite.Url = chSite.Url;
                                    dbSite.StorageType = chSite.StorageType;
                                    dbSite.UseAlterAuth = chSite.UseAlterAuth;
                                    dbSite.UserName = chSite.UserName;
                                    dbSite.Password = chSite.Password;
                                    dbSite.Provisioned = chSite.IsProvisioned;
                                    dbSite.VersioningSupported = chSite.IsVersioningSupported;
                                    dbSite.IsBackgroundOperationsRequired = chSite.IsBackgroundOperationsRequired;
                                    dbSite.IsDeltaSyncSupported = chSite.IsDeltaSyncSupported;
                                    dbSite.DeltaSyncSizeLimit = chSite.DeltaSyncSizeLimit;
                                    dbSite.IsAllowDownload = chSite.IsAllowDownload;
                                    dbSite.IsAllowWebEdit = chSite.IsAllowWebEdit;
                                    dbSite.UserStorageProperties = chSite.UserStorageProperties;
                                    // Name is replaced only together with RemoteName, so a change
                                    // that only moves the URL keeps the existing local name.
                                    if (chSite.NewSiteName != dbSite.RemoteName)
                                    {
                                        dbSite.RemoteName = chSite.NewSiteName;
                                        dbSite.Name = newLocalName;
                                    }

                                    _storageSoapHandler.AddStorage(dbSite.ToStorageInfo());
                                    _apiDrivesProvider.AddStorage(dbSite.ToStorageInfo());

                                    processedCount++;
                                }
                            }
                            catch (Exception ex)
                            {
                                this.LogE("RenameSite Exception: " + ex.Message);

                                // The change is recorded as not done only when the old folder
                                // still exists and the new one does not, meaning the move did not
                                // happen; otherwise the failure is only logged.
                                if (Directory.Exists(RootPath + chSite.OldSiteName) && !Directory.Exists(RootPath + chSite.NewSiteName))
                                {
                                    this.LogI("Add item to NotDoneChanges.");
                                    notDoneChanges.Add(chSite);

                                    if (_errorSites != null)
                                        _errorSites.Add(ex.Message);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogE("ProcessSite Exception: ", ex);

                        this.LogI("Add item to NotDoneChanges.");
                        notDoneChanges.Add(chSite);

                        if (_errorSites != null)
                            _errorSites.Add(ex.Message);
                    }
                    finally
                    {
                        //Remove either it is success or not.
                        _changedSites.RemoveAt(0);
                        this.LogI("processedCount: {0}", processedCount);
                    }
                }

                // Replaces the configured storage list with the working copy and hands the
                // resulting local names to SyncStateSettings.RefreshStorages.
                config.UpdateSettings(cfg =>
                {
                    cfg.Storages = spSites;
                    SyncStateSettings.Instance.RefreshStorages(cfg.Storages.ConvertAll(s => s.Name));
                    return true;
                });

                this.LogI("Finish. processedCount: {0}", processedCount);
                // Listeners are notified only when at least one change touched a local entry.
                if (processedCount > 0)
                    _messenger.Send(new StoragesChangedMessage(spSites));

                this.LogI("Finish. config.SpSites.Count: " + config.Storages.Count);
                this.LogI("Finish. NotDoneChanges.Count: " + notDoneChanges.Count);
            }
            catch (Exception ex)
            {
                // Errors outside the per-item handling are reported through the messenger instead
                // of being thrown to the caller.
                _messenger.Send(new ProcessErrorMessage { Error = ex });
            }
            finally
            {
                // Upgrade810FirstRun is cleared only when no error list was given or that list is
                // still empty. If any change reported an error, the flag stays set for the next
                // run, where Change may again adopt server Ids.
                config.UpdateSettings(cfg =>
                {
                    if (cfg.Upgrade810FirstRun)
                    {
                        if (_errorSites == null || _errorSites.Count == 0)
                        {
                            cfg.Upgrade810FirstRun = false;
                            return true;
                        }
                    }
                    return false;
                });

                // The summary is logged only for callers that did not pass an error list. When
                // every initial change failed, each one is listed; otherwise only a single line is
                // written and nothing is re-applied.
                if (notDoneChanges.Count > 0 && _errorSites == null)
                {
                    this.LogT(" !!!!! Some sites was not processed !!!!! ");

                    if (initialCount == notDoneChanges.Count)
                    {
                        this.LogT(" !!!!! NO SITES WAS PROCESSED !!!!! ");

                        foreach (var notProcessed in notDoneChanges)
                            this.LogE("NotDoneSite: " + notProcessed);
                    }
                    else
                    {
                        this.LogE("Try invoke self and re-apply broken changes one more time");
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when no local entry matches. The local Id is overwritten with the server
        /// Id in three cases: it was 0; the storage space and shared flag match; or this is the
        /// first run after the 8.1.0 upgrade and the server reports that version. The remaining
        /// fields, including Name, are then copied from the change.
        /// </summary>
        private bool ApplyChangesSites_Change(List<StorageSettings> _spSites, StorageChangeInfo chSite, bool upgrade810FirstRun)
        {
            StorageSettings dbSite = FindStorage(chSite.Id, chSite.StorageSpaceId, chSite.IsShared, chSite.NewSiteName, _spSites);
            this.LogI(" -- {0}", dbSite);

            if (dbSite != null)
            {
                if (dbSite.Id == 0)
                {
                    dbSite.Id = chSite.Id;
                }
                else if (dbSite.Id != chSite.Id && dbSite.StorageSpaceId == chSite.StorageSpaceId && dbSite.IsShared == chSite.IsShared)// right site, but wrong Id on 7.0
                {
                    dbSite.Id = chSite.Id;
                }
                else if (dbSite.Id != chSite.Id && upgrade810FirstRun && _apiVersionProvider.IsVersion_8_1_0()) //"upgrading" - should get new ID from server
                {
                    dbSite.Id = chSite.Id;
                }

                dbSite.DriveId = chSite.DriveId;
                dbSite.ShareGuid = chSite.ShareGuid;
                dbSite.Access = chSite.Access;
                dbSite.CheckOutSupported = chSite.IsCheckOutSupported;
                dbSite.VersioningSupported = chSite.IsVersioningSupported;
                dbSite.RecycleBinSupported = chSite.IsRecycleBinSupported;
                dbSite.IsUserPersonal = chSite.IsUserPersonal;
                dbSite.IsUserBackup = chSite.IsUserBackup;
                dbSite.StorageSpaceId = chSite.StorageSpaceId;
                dbSite.PolicySettings = chSite.PolicySettings;
                dbSite.SharedStorageOwner = chSite.SharedStorageOwner;
                dbSite.IsBackgroundOperationsRequired = chSite.IsBackgroundOperationsRequired;
                dbSite.IsDeltaSyncSupported = chSite.IsDeltaSyncSupported;
                dbSite.DeltaSyncSizeLimit = chSite.DeltaSyncSizeLimit;
                dbSite.Name = chSite.NewSiteName;
                dbSite.IsAllowDownload = chSite.IsAllowDownload;
                dbSite.IsAllowWebEdit = chSite.IsAllowWebEdit;
                // The property objects are built as new instances from the change's values; a null
                // value stays null.
                dbSite.UserStorageProperties = chSite.UserStorageProperties != null ? new UserStorageProperties(chSite.UserStorageProperties) : null;
                dbSite.StorageProperties = chSite.StorageProperties != null ? new StorageProperties(chSite.StorageProperties) : null;

                // If the Id still differs, the entry is treated as a different storage. Delete
                // looks it up again and removes its files and handlers, and Add then creates a
                // fresh entry from the change. If Delete finds nothing, the change counts as not
                // processed.
                if (dbSite.Id == chSite.Id)
                {
                    _storageSoapHandler.AddStorage(dbSite.ToStorageInfo());
                    _apiDrivesProvider.AddStorage(dbSite.ToStorageInfo());
                }
                else if(ApplyChangesSites_Delete(_spSites, chSite))
                {
                    ApplyChangesSites_Add(_spSites, chSite);
                }
                else
                    return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Failures during file cleanup are swallowed, so the entry is still dropped from the list
        /// and from both handlers even when the folder or the database rows could not be removed.
        /// </summary>
        private bool ApplyChangesSites_Delete(List<StorageSettings> _spSites, StorageChangeInfo chSite)
        {
            StorageSettings dbSite = FindStorage(chSite.Id, chSite.StorageSpaceId, chSite.IsShared, chSite.NewSiteName, _spSites);
            this.LogI(" -- {0}", dbSite);

            if (dbSite != null)
            {
                try
                {
                    DeleteSiteFiles(dbSite.Name, dbSite.Url);
                }
                catch { }

                _spSites.Remove(dbSite);
                // Handlers are removed by the local name of the matched entry.
                _storageSoapHandler.RemoveStorage(dbSite.Name);
                _apiDrivesProvider.RemoveStorage(dbSite.Name);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a new entry from the change and keeps the server name as RemoteName. Its local
        /// Name is made unique among the working list and the root folders. The entry is registered
        /// with both handlers and gets an unsynced folder sync option for its URL.
        /// </summary>
        private void ApplyChangesSites_Add(List<StorageSettings> _spSites, StorageChangeInfo chSite)
        {
            var dbSite = chSite.ToStorageSettings();
            this.LogI(" -- {0}", dbSite);

            dbSite.RemoteName = chSite.NewSiteName;
            dbSite.Name = FindStorageName(dbSite.RemoteName, dbSite.IsShared, "", _spSites);

            _spSites.Add(dbSite);

            _storageSoapHandler.AddStorage(dbSite.ToStorageInfo());
            _apiDrivesProvider.AddStorage(dbSite.ToStorageInfo());

            // Trailing path separator characters are trimmed, so with a separator of "/" a URL
            // ending in "/Docs/" is stored ending in "/Docs".
            DownloadsDb.AddSyncOptions(new SyncOptions()
            {
                FileUrl = dbSite.Url.TrimEnd(dbSite.PathSeparator.ToCharArray()),
                IsFolder = true,
                IsSynced = false
            });
        }

        /// <summary>
        /// When the server reports version 7.1.1, lookup goes in three steps: a positive Id with
        /// the same shared flag; then an entry still at Id 0 whose RemoteName equals name ignoring
        /// case; then, if storageSpaceId is positive, any entry with that storage space regardless
        /// of shared flag. Otherwise only the shared flag and a case-insensitive RemoteName are
        /// compared. The first match in list order wins, and null means nothing matched.
        /// </summary>
        private StorageSettings FindStorage(int id, int storageSpaceId, bool isShared, string name, List<StorageSettings> storageList)
        {
            StorageSettings site = null;

            if (_apiVersionProvider.IsVersion_7_1_1())//Id and StorageSpaceId provided
            {
                site = storageList.Find(s => s.Id > 0 && s.Id == id && s.IsShared == isShared); //no need storageSpaceId search, because on rename, storageSpaceId is not matching

                if (site == null)
                    site = storageList.Find(s => s.Id == 0 && s.IsShared == isShared && s.RemoteName.Equals(name, StringComparison.InvariantCultureIgnoreCase));

                if (site == null && storageSpaceId > 0)
                    site = storageList.Find(s => s.StorageSpaceId == storageSpaceId);   //no need rename, because on rename, Id is not matching
            }
            else
                site = storageList.Find(s => s.IsShared == isShared && s.RemoteName.Equals(name, StringComparison.InvariantCultureIgnoreCase));

            return site;
        }

        /// <summary>
        /// The new name is marked as in progress for the whole operation and unmarked in the
        /// finally. The folder is moved only if the old one exists, and a failed move throws before
        /// any database row changes. File, in-progress and conflict rows are renamed by name and
        /// URL, sync options and folder settings by URL only, and all of it is committed with one
        /// SaveChanges.
        /// </summary>
        private void RenameSite(string oldSiteName, string newSiteName, string oldSiteUrl, string newSiteUrl)
        {
            FilesInProgressUtil.Instance.AddFileInProgress(newSiteName);
            try
            {
                string oldSitePath = GetSitePath(oldSiteName);
                string newSitePath = GetSitePath(newSiteName);

                if (Directory.Exists(oldSitePath))
                    if (!WinApiProvider.MoveFile(oldSitePath, newSitePath))
                        throw new IOException("Cannot rename directory.");

                // One reference is kept so every rename and the final SaveChanges act on the same
                // context object.
                var downloadsDb = DownloadsDb;
                downloadsDb.RenameAllFiles(oldSiteName, newSiteName, oldSiteUrl, newSiteUrl, true);
                downloadsDb.RenameAllFilesInProgress(oldSiteName, newSiteName, oldSiteUrl, newSiteUrl, true);
                downloadsDb.RenameAllConflictFiles(oldSiteName, newSiteName, oldSiteUrl, newSiteUrl, true);

                downloadsDb.RenameAllSyncOptions(oldSiteUrl, newSiteUrl);
                downloadsDb.RenameAllFoldersSettings(oldSiteUrl, newSiteUrl);

                downloadsDb.SaveChanges();
            }
            finally
            {
                FilesInProgressUtil.Instance.RemoveFileInProgress(newSiteName);
            }
        }

        /// <summary>
        /// Delete Folders and Files from LocalStore DB by site name and site path.
        /// </summary>
        public void DeleteSiteFiles(string SiteName, string SiteUrl)
        {
            // Name matches use the site name plus a backslash, or the exact name, so deleting
            // "Docs" leaves rows under "Docs 2\". Sync options and folder settings are matched by
            // URL prefix instead.
            var downloadsDb = DownloadsDb;
            downloadsDb.RemoveFiles(f => f.Name.StartsWith(SiteName + "\\") || f.Name == SiteName);
            downloadsDb.RemoveFilesInProgress(f => f.Name.StartsWith(SiteName + "\\") || f.Name == SiteName);
            downloadsDb.RemoveSyncOptionsStartsWith(SiteUrl);
            downloadsDb.RemoveFolderSettingsStartsWith(SiteUrl);
            downloadsDb.RemoveConflictFilesStartsWith(SiteName + "\\");

            string sitePath = GetSitePath(SiteName);
            DirectoryInfo directory = new DirectoryInfo(sitePath);

            if (Directory.Exists(sitePath))
            {
                this.LogI("DeleteSiteFiles removed file with WinApi: " + directory.FullName);

                // The in-progress mark uses the path relative to the root. A single WinApi delete
                // of the whole folder is tried first, and if it reports failure the tree is
                // removed item by item.
                string relativePath = directory.FullName.Substring(RootPath.Length);
                FilesInProgressUtil.Instance.AddFileInProgress(relativePath);
                try
                {
                    if (!WinApiProvider.DeleteFile(directory.FullName))
                        DeleteFilesInDirectory(directory);
                }
                finally
                {
                    FilesInProgressUtil.Instance.RemoveFileInProgress(relativePath);
                }
            }
        }

        /// <summary>
        /// Both paths are resolved to full form only for the check; the returned value is the plain
        /// concatenation of RootPath and siteName, and an empty root resolves to the current
        /// directory. A name such as "..\x" that resolves outside the root throws IOException,
        /// which stops rename or delete from reaching other folders. The appended separator makes a
        /// sibling folder such as Root2 fail the prefix test against Root.
        /// </summary>
        private string GetSitePath(string siteName)
        {
            string rootPath = RootPath;
            string rootFullPath = Path.GetFullPath(string.IsNullOrEmpty(rootPath) ? "." : rootPath);
            if (!rootFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                rootFullPath += Path.DirectorySeparatorChar;

            string sitePath = rootPath + siteName;
            string siteFullPath = Path.GetFullPath(string.IsNullOrEmpty(sitePath) ? "." : sitePath);
            if (!siteFullPath.StartsWith(rootFullPath, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Storage path is outside of the root folder.");

            return sitePath;
        }

        /// <summary>
        /// Clears attributes such as read-only before each file delete and ignores failures per
        /// file. It then recurses into subfolders and finally tries to delete the folder itself,
        /// swallowing any exception from that last step.
        /// </summary>
        private void DeleteFilesInDirectory(DirectoryInfo directory)
        {
            foreach (FileInfo fi in directory.GetFiles())
            {
                try
                {
                    fi.Attributes = FileAttributes.Normal;

                    this.LogI("DeleteFilesInDirectory removed file with WinApi: " + fi.FullName);
                    WinApiProvider.DeleteFile(fi.FullName);
                }
                catch { }
            }

            foreach (DirectoryInfo dir in directory.GetDirectories())
            {
                DeleteFilesInDirectory(dir);
            }

            try
            {
                WinApiProvider.DeleteFile(directory.FullName);
            }
            catch { }
        }
    }
}
