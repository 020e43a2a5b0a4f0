/*
 * Runs a high-priority file-activity task that pulls the server policy and brings the local drive
 * configuration in line with it. Process pauses the file-activity handler, waits for other running
 * queue items, then fetches the default settings policy. ParseStoragesConfig turns the policy
 * storages into Add, Update, Delete and Rename changes through GetFinalStoragesList, and
 * SyncProvisionService applies them. When a reload is requested, or the document templates or
 * drive categories differ, ParseDorviVioConfig copies policy settings into the shared
 * Configuration singleton and a PolicySettingsUpdatedMessage is broadcast. The account status is
 * then checked for a password-expiry warning, and the handler is resumed in a finally block in
 * every case.
 */
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Model;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.Sync.Attributes;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters;
using GalsaRio.Common.Utils;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using Microsoft.Extensions.Logging;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Sync.Tasks.Service
{
    [Priority(Priority = Priority.High)]
    public class AutoProvisionTask : FileActivityTask
    {
        /// <summary>
        /// Static, so it is shared by every instance in the process; it starts true and is cleared
        /// only after a run whose ApplyChangesSites call returned, separately from the persisted
        /// UserSettings.IsFirstRun.
        /// </summary>
        public static bool IsFirstRun { get; private set; } = true;

        private readonly ILogger<AutoProvisionTask> _logger;
        private IUserApi _userApi;
        private IApiVersionProvider _apiVersionProvider;
        private IFileActivityHandler _fileActivityHandler;
        private INetworkStatusProvider _networkStatusProvider;
        private IMessenger _messenger;
        private SyncProvisionService _syncProvisionService;

        /// <summary>
        /// All collaborators are injected; the queue item goes to the base task and is read back
        /// through Item.
        /// </summary>
        public AutoProvisionTask(Windows.FileActivity.ViewModel.FileActivity.FileActivityItem item,
            IUserApi userApi,
            IFileActivityHandler fileActivityHandler,
            IMessenger messenger,
            SyncProvisionService syncProvisionService,
            IApiVersionProvider apiVersionProvider,
            INetworkStatusProvider networkStatusProvider,
            ILogger<AutoProvisionTask> logger)
            : base(item)
        {
            _userApi = userApi;
            _fileActivityHandler = fileActivityHandler;
            _messenger = messenger;
            _syncProvisionService = syncProvisionService;
            _apiVersionProvider = apiVersionProvider;
            _networkStatusProvider = networkStatusProvider;
            _logger = logger;
        }

        /// <summary>
        /// Runs on the task's thread and returns only when the work is done, because ProcessAsync
        /// blocks on every asynchronous call it makes.
        /// </summary>
        protected override void Process()
        {
            ProcessAsync();
        }

        /// <summary>
        /// Any exception is logged and rethrown so the task framework sees the failure. Resume in
        /// the outer finally runs in every case, including when the wait loop or an API call
        /// throws.
        /// </summary>
        public void ProcessAsync()
        {
            this.LogI("***** Daily config retrieval started. *****");

            // The matching Resume is in the outer finally, so a pause is never left in place.
            _fileActivityHandler.Pause();

            try
            {
                int j = 0;
                // Polls until no queue item other than this task's own Item is in progress; Item
                // is excluded so the loop never waits on its own entry.
                while (_fileActivityHandler.QueueItems.Any(item => item != Item && item.IsProgress))
                {
                    // Logs on passes 0, 10, 20 and so on, which with the one-second delay is about
                    // once every ten seconds.
                    if (j % 10 == 0)
                    {
                        // wait; but show status in log
                        this.LogI("***** Waiting for FileActivity tasks finish (running now)... *****");
                    }
                    // Blocks the task thread; there is no time limit, so the loop runs for as long
                    // as another item stays in progress.
                    Task.Delay(1000).Wait();
                    j++;
                }

                this.LogI("***** Retrieving policy storages. *****");
                // Result blocks on the call; a faulted task surfaces as an AggregateException and
                // reaches the outer catch.
                Policy policy = _userApi.GetDefaultSettings().Result;

                // A null policy skips all storage and settings work, but the account status check
                // below still runs.
                if (policy != null)
                {
                    this.LogI("***** Retrieved policy storages *****");
                    this.LogI("Storages: {0}", policy.Storages.EsOptionsPropertiesToString());

                    this.LogI("***** Daily config retrieval turning sync OFF. *****");
                    try
                    {
                        var config = Configuration.Instance;
                        // Read before anything changes, because the persisted flag is cleared
                        // below and this value decides whether that write is needed.
                        bool isFirstLaunch = config.UserSettings.IsFirstRun;

                        // ParseStoragesConfig catches its own exceptions and returns null in that
                        // case, so changedSites can be null here.
                        var changedSites = ParseStoragesConfig(policy);

                        _syncProvisionService.ApplyChangesSites(changedSites);

                        // If ApplyChangesSites throws, this line is not reached and the static
                        // flag stays true for the next run.
                        if (IsFirstRun) IsFirstRun = false;

                        // The persisted flag is written only when it was set, so later runs make
                        // no settings write here.
                        if(isFirstLaunch)
                            config.UpdateSettings(cfg => {
                                cfg.UserSettings.IsFirstRun = false;
                                return true;
                            });

                        // Stamped in UTC on every run that got a policy, even when no storage
                        // changed.
                        SyncStateSettings.Instance.UpdateSettings(cfg => 
                        {   
                            cfg.LastConfigRetrieval = DateTime.UtcNow; 
                            return true; 
                        });

                        // The as cast gives null when Parameters is missing or of another type. An
                        // object created below is held only in this local variable and is not
                        // written back to Item.
                        AutoProvisionItemParameters parameters = Item.Parameters as AutoProvisionItemParameters;

                        // Comparison is against the local configuration before
                        // ParseDorviVioConfig overwrites it, so a changed document template or
                        // drive category list forces a reload even when the caller did not ask for
                        // one.
                        if (!CompareUtil.AreEquals(config.UserSettings.NewDocuments, policy.Settings.NewDocuments) ||
                            !CompareUtil.AreEquals(config.DriveCategories, policy.DriveCategories))
                        {
                            if (parameters == null) parameters = new AutoProvisionItemParameters();
                            parameters.IsReloadSettings = true;
                        }

                        // With no parameters and no detected difference, the settings are not
                        // reloaded.
                        if (parameters?.IsReloadSettings == true)
                        {
                            this.LogI("***** Updating settings *****");
                            ParseDorviVioConfig(policy);

                            // Copies the policy's upload notification only while
                            // IsUploadFileNotificationConfigured is false, and turns the popup on
                            // at the same time.
                            if (policy.Settings.UploadFileNotification != null && !config.UserSettings.IsUploadFileNotificationConfigured)
                            {
                                config.UpdateSettings(cfg =>
                                {
                                    cfg.UserSettings.UploadFileNotification = policy.Settings.UploadFileNotification;
                                    cfg.UserSettings.IsShowUploadFileNotificationPopup = true;
                                    return true;
                                });
                            }

                            // Sent after ParseDorviVioConfig has saved, so listeners receive the
                            // reloaded values. It is also sent when that method reported an error,
                            // because it catches its own exceptions.
                            _messenger.Send(new PolicySettingsUpdatedMessage()
                            {
                                Settings = config.UserSettings,
                                Storages = config.Storages
                            });
                        }

                    }
                    finally
                    {
                        // Logs only; exceptions from the block above still reach the outer catch.
                        this.LogI("***** Daily config retrieval turning sync ON. *****");
                    }
                }
                else
                {
                    this.LogI("***** Error loading policy. *****");
                }

                // The first Result waits for the task, the second reads the payload of the
                // returned API result.
                var accountStatusResult = _userApi.GetAccountStatus().Result.Result;
                // A warning is raised only for the expires-in-X-days status, and only when expiry
                // is enabled.
                if (accountStatusResult.LoginStatus == ShareLoginStatus.UserAccountPasswordExpiresInXDays && accountStatusResult.IsExpireEnabled)
                {
                    // A server-supplied message wins; otherwise the localized template is
                    // formatted with ExpireDays, so an ExpireDays of 5 puts 5 into the text.
                    string msg = String.IsNullOrEmpty(accountStatusResult.ErrorMessage)
                        ? string.Format(Common.LocaleStrings.Instance.LoginStatusUserMustChangePasswordinXDays,
                            accountStatusResult.ExpireDays)
                        : accountStatusResult.ErrorMessage;

                    // Reported through the messenger as a LoginWarningException rather than
                    // thrown, so the task still completes normally.
                    _messenger.Send(new ProcessErrorMessage()
                    {
                        Error = new LoginWarningException(msg)
                    });
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");

                // Rethrown with throw; so the original stack trace is kept.
                throw;
            }
            finally
            {
                // Runs after success, failure or rethrow alike, pairing with the Pause above.
                _fileActivityHandler.Resume();
            }
        }

        /// <summary>
        /// Compares the non-shared local storages with the valid policy storages and returns the
        /// resulting changes. Any exception is logged and turned into a null result instead of
        /// propagating, so callers get either a complete list or null. When pol.Storages is null
        /// nothing is compared, and an empty list is returned after the configuration is saved.
        /// </summary>
        public List<StorageChangeInfo> ParseStoragesConfig(Policy pol)
        {
            List<StorageChangeInfo> changedSites = null;
            try
            {
                changedSites = new List<StorageChangeInfo>();
                var config = Configuration.Instance;
          
                List<StorageSettings> localStorages = new List<StorageSettings>();
                // Shared local drives are left out here, and GetFinalStoragesList skips them too,
                // so they are never matched or deleted.
                localStorages.AddRange(config.Storages.FindAll(s => !s.IsShared));

                List<StorageSettings> policyStorages = new List<StorageSettings>();

                Logger.LogI("Start");
                Logger.LogI("config.SpSites.Count: {0}, receivedStorages: {1}", config.Storages.Count, localStorages.Count);

                StorageSettings policyStorage = null;

                if (pol.Storages != null)
                {
                    Logger.LogI("pol.Storages.Count" + pol.Storages.Count.ToString());

                    foreach (var storage in pol.Storages)
                    {
                        policyStorage = storage.ToStorageConfig();

                        Logger.LogD("Storage - {0}: personal - {1}, backup - {2}", policyStorage.Name, 
                            policyStorage.IsUserPersonal, policyStorage.IsUserBackup);

                        // Entries with no name, or with alternate auth but a missing user name or
                        // password, are logged and dropped. A dropped entry counts as absent, so a
                        // provisioned local drive it would have matched becomes a Delete.
                        if (String.IsNullOrEmpty(policyStorage.Name) ||
                            (policyStorage.UseAlterAuth && (String.IsNullOrEmpty(policyStorage.UserName) || String.IsNullOrEmpty(policyStorage.Password))))
                        {
                            // The password is logged only as a mask or as <null>.
                            Logger.Error(" !!!! Policy storage ERROR: Name - {0}, Url - {1}, UseAlterAuth: {2}, Username: {3}, Password: {4}", 
                                policyStorage.Name, policyStorage.Url, policyStorage.UseAlterAuth, policyStorage.UserName, 
                                String.IsNullOrEmpty(policyStorage.Password) ? "<null>" : "*****");
                        }
                        else
                        {
                            policyStorages.Add(policyStorage);
                        }
                    }

                    //PolicySettings values are overridden if the whole policy setting are not enabled.
                    // if DesktopSync is disabled then all policy storage handling will be turned off as well.
                    if (!pol.Settings.DesktopSync) {
                        // Applied only to the kept entries. The changed PolicySettings then take
                        // part in the comparison below and can turn an otherwise unchanged match
                        // into an Update.
                        policyStorages.ForEach(ps => { ps.PolicySettings.DesktopSync = false; });
                    }

                    GetFinalStoragesList(localStorages, policyStorages, changedSites);
                }

                // Saved whether or not any storages were compared.
                Configuration.Save();

                Logger.LogI("config.SpSites.Count: " + config.Storages.Count.ToString());
                Logger.LogI("changedSites.Count: " + changedSites.Count.ToString());

                foreach (var storage in changedSites)
                {
                    Logger.LogD("ChangedSite: " + storage.ToString());
                }

                Logger.LogI("Finish");
            }
            catch (Exception ex)
            {
                // Null signals failure to the caller, even if some changes had already been
                // collected.
                changedSites = null;
                Logger.LogE("", ex);
            }

            return changedSites;
        }

        /// <summary>
        /// Appends to changedSites in two passes. The first adds Delete entries for provisioned
        /// local drives with no policy counterpart. The second walks the policy storages and adds
        /// nothing, an Update, a Delete plus Add, a Rename or an Add for each. When IsVersion_7_1_1
        /// holds and an Id is set, matching goes by Id, then by StorageSpaceId, then by name or URL
        /// for drives saved without an Id. Otherwise matching goes by remote name and URL.
        /// </summary>
        private void GetFinalStoragesList(
          List<StorageSettings> localStorages,
          List<StorageSettings> policyStorages, List<StorageChangeInfo> changedSites)
        {
            Logger.LogI("start");

            var config = Configuration.Instance;

          // detect removed sites: 
          for (int localStorageIndex = localStorages.Count-1; localStorageIndex >= 0; localStorageIndex--)
          {
            // Shared drives are skipped, so this pass never produces a Delete for them.
            if (localStorages[localStorageIndex].IsShared)
            {
              continue;
            }

            StorageSettings matchingStorageSetting = null;

            // Id matching needs IsVersion_7_1_1 and a positive local Id; a drive saved with Id 0
            // takes the name-or-URL branch.
            if (_apiVersionProvider.IsVersion_7_1_1() && localStorages[localStorageIndex].Id > 0)
            {
                matchingStorageSetting = policyStorages.Find(s => s.Id == localStorages[localStorageIndex].Id);

                if(matchingStorageSetting == null && localStorages[localStorageIndex].StorageSpaceId > 0)
                {
                    // Fallback for an Id that is no longer in the policy while the storage space
                    // is unchanged.
                    matchingStorageSetting = policyStorages.Find(s => s.StorageSpaceId == localStorages[localStorageIndex].StorageSpaceId);
                }
            }
            else
            {
                // Either an equal name or an equal URL is enough here, so a renamed or moved drive
                // is not deleted in this pass; the second pass separates rename from recreate.
                matchingStorageSetting = policyStorages.Find(s => s.Name == localStorages[localStorageIndex].RemoteName || s.Url == localStorages[localStorageIndex].Url);
            }

            if (matchingStorageSetting == null)
            {
                //for new site first provision local site will not be provisioned, just skip it.
                if (localStorages[localStorageIndex].Provisioned)
                {
                    // Built from the local settings, because there is no policy entry to describe
                    // the drive.
                    var deletedSite = localStorages[localStorageIndex].ToStorageChangeInfo(StorageChangeAction.Delete);
                    changedSites.Add(deletedSite);
                }
            }

          }

      
          // Each policy storage ends in at most one of these outcomes, and each continue skips the
          // Add at the bottom.
          foreach (StorageSettings policyStorage in policyStorages)
          {
            StorageSettings matchingLocalStorage = null;
            // Same version gate as the first pass, but applied to the policy Id.
            if (_apiVersionProvider.IsVersion_7_1_1() && policyStorage.Id > 0)
            {
                // A policy Id greater than zero that matches no local drive by Id, StorageSpaceId,
                // or (for drives saved without Id) name or URL falls through to the new site case
                // below, so it becomes an Add.
                matchingLocalStorage = localStorages.Find(s => s.Id == policyStorage.Id && !s.IsShared);

                if(matchingLocalStorage == null && policyStorage.StorageSpaceId > 0)
                {
                    matchingLocalStorage = localStorages.Find(s => s.StorageSpaceId == policyStorage.StorageSpaceId && !s.IsShared);
                }

                if (matchingLocalStorage == null)
                {
                    // Only local drives with Id 0 are matched by name or URL, so a drive that
                    // holds another non-zero Id is never taken over.
                    matchingLocalStorage = localStorages.Find(s => s.Id == 0 && (s.RemoteName == policyStorage.Name || s.Url == policyStorage.Url) && !s.IsShared);
                }

                if (matchingLocalStorage != null)
                {
                    bool fixDriveId = false;

                    // Can only differ when the match came through StorageSpaceId, or through the
                    // name or URL of a drive saved without Id.
                    if (matchingLocalStorage.Id != policyStorage.Id)
                    {
                        Logger.Warn("DriveId changed - {0}", matchingLocalStorage);

                        // An Id mismatch is fixed when StorageSpaceId and IsShared agree, or on
                        // the first run after an 8.1.0 upgrade while IsVersion_8_1_0 holds.
                        // Otherwise fixDriveId stays false and only the field comparison below
                        // decides whether an Update is made.
                        if (matchingLocalStorage.StorageSpaceId == policyStorage.StorageSpaceId &&
                            matchingLocalStorage.IsShared == policyStorage.IsShared)
                        {
                            Logger.Warn("DriveId changed, but StorageSpaceId match detected, fixing it...");
                            fixDriveId = true;
                        } 
                        else if(config.Upgrade810FirstRun && _apiVersionProvider.IsVersion_8_1_0())
                        {
                            Logger.Warn("DriveId changed, but ESWS 8.1.0 upgrade detected, fixing it...");
                            fixDriveId = true;
                        }else
                        {
                            Logger.Warn("DriveId CHANGED!!!! SKIPPING!!!");
                        }
                    }

                    // Any single difference yields one Update built from the policy values. A
                    // local drive with Id 0 always gets one, so a drive matched by URL before it
                    // had an Id receives the policy Id.
                    if (fixDriveId || matchingLocalStorage.Id == 0 || matchingLocalStorage.DriveId != policyStorage.DriveId ||
                        matchingLocalStorage.CheckOutSupported != policyStorage.CheckOutSupported ||
                        matchingLocalStorage.VersioningSupported != policyStorage.VersioningSupported ||
                        matchingLocalStorage.RecycleBinSupported != policyStorage.RecycleBinSupported ||
                        matchingLocalStorage.Access != policyStorage.Access ||
                        matchingLocalStorage.IsAllowDownload != policyStorage.IsAllowDownload ||
                        matchingLocalStorage.IsAllowWebEdit != policyStorage.IsAllowWebEdit ||
                        matchingLocalStorage.IsUserPersonal != policyStorage.IsUserPersonal ||
                        matchingLocalStorage.IsUserBackup != policyStorage.IsUserBackup ||
                        !matchingLocalStorage.Name.Equals(policyStorage.Name) ||
                        matchingLocalStorage.StorageSpaceId != policyStorage.StorageSpaceId ||
                        !matchingLocalStorage.PolicySettings.Equals(policyStorage.PolicySettings) ||
                        matchingLocalStorage.IsBackgroundOperationsRequired != policyStorage.IsBackgroundOperationsRequired ||
                        matchingLocalStorage.IsDeltaSyncSupported != policyStorage.IsDeltaSyncSupported ||
                        matchingLocalStorage.DeltaSyncSizeLimit != policyStorage.DeltaSyncSizeLimit ||
                        !matchingLocalStorage.UserStorageProperties.Equals(policyStorage.UserStorageProperties))
                    {
                        var changedSite = policyStorage.ToStorageChangeInfo(StorageChangeAction.Update);
                        changedSites.Add(changedSite);
                    }
                    // A matched policy storage never falls through to the Add case, even when
                    // nothing changed.
                    continue;
                }
            } 
            else
            {
                // Without Id matching, name and URL must both agree for an Update. This branch
                // compares fewer fields than the Id branch: Name, DriveId and
                // UserStorageProperties are not among them.
                matchingLocalStorage = localStorages.Find(s => s.RemoteName == policyStorage.Name && s.Url == policyStorage.Url && !s.IsShared);


                if (matchingLocalStorage != null)
                {
                    //update case
                    if ((matchingLocalStorage.Id == 0 && policyStorage.Id > 0) ||
                        matchingLocalStorage.CheckOutSupported != policyStorage.CheckOutSupported ||
                        matchingLocalStorage.VersioningSupported != policyStorage.VersioningSupported ||
                        matchingLocalStorage.RecycleBinSupported != policyStorage.RecycleBinSupported ||
                        matchingLocalStorage.Access != policyStorage.Access ||
                        matchingLocalStorage.IsUserPersonal != policyStorage.IsUserPersonal ||
                        matchingLocalStorage.IsAllowDownload != policyStorage.IsAllowDownload ||
                        matchingLocalStorage.IsAllowWebEdit != policyStorage.IsAllowWebEdit ||
                        matchingLocalStorage.StorageSpaceId != policyStorage.StorageSpaceId ||
                        !matchingLocalStorage.PolicySettings.Equals(policyStorage.PolicySettings) ||
                        matchingLocalStorage.IsBackgroundOperationsRequired != policyStorage.IsBackgroundOperationsRequired ||
                        matchingLocalStorage.IsDeltaSyncSupported != policyStorage.IsDeltaSyncSupported ||
                        matchingLocalStorage.DeltaSyncSizeLimit != policyStorage.DeltaSyncSizeLimit
                        )
                    {
                        var changedSite = policyStorage.ToStorageChangeInfo(StorageChangeAction.Update);
                        changedSites.Add(changedSite);
                    }
                    continue;
                }

                // Same name at a different URL is treated as a new drive: the old one is deleted
                // and the policy one added, in that order.
                matchingLocalStorage = localStorages.Find(s => s.RemoteName == policyStorage.Name && s.Url != policyStorage.Url && !s.IsShared);

                if (matchingLocalStorage != null)
                {
                    //recreate case
                    var oldSite = matchingLocalStorage.ToStorageChangeInfo(StorageChangeAction.Delete);
                    changedSites.Add(oldSite);
                    var newSite = policyStorage.ToStorageChangeInfo(StorageChangeAction.Add);
                    changedSites.Add(newSite);

                    continue;
                }

                // Same URL under a different name becomes one Rename carrying the old RemoteName.
                matchingLocalStorage = localStorages.Find(s => s.RemoteName != policyStorage.Name && s.Url == policyStorage.Url && !s.IsShared);

                if (matchingLocalStorage != null)
                {
                    //rename case
                    var changedSite = policyStorage.ToStorageChangeInfo(StorageChangeAction.Rename, matchingLocalStorage.RemoteName);
                    changedSites.Add(changedSite);
                    continue;
                }
            }

            //new site case
            var newSite1 = policyStorage.ToStorageChangeInfo(StorageChangeAction.Add);
            // Every policy storage not matched above, in either branch, becomes an Add.
            changedSites.Add(newSite1);
          }
        }

        /// <summary>
        /// Copies policy settings into the Configuration singleton, sets the TLS mode, applies one
        /// shared drive policy on servers without 8.1.0, then saves. Exceptions do not reach the
        /// caller; they are sent as a ProcessErrorMessage, so ProcessAsync carries on after a
        /// failure here.
        /// </summary>
        public void ParseDorviVioConfig(Policy pol)
        {
            try
            {
                var config = Configuration.Instance;
                // The assignments below go to the configuration's UserSettings and are persisted
                // by Configuration.Save at the end.
                var settings = Configuration.Instance.UserSettings;

                Logger.LogI("Start");

                if (pol == null)
                {
                    Logger.LogI("Error loading policy - <null>!");
                }

                if (pol.DorviVio != null && pol.DorviVio.URL != null)
                {
                    settings.EditableWS = pol.DorviVio.URL.Editable;
                }

                if (pol.Settings != null)
                {
                    // Storage editability is taken only when that block is present; the fields
                    // after it are copied as they are, null included.
                    if (pol.Settings.Storages != null) settings.EditableStorages = pol.Settings.Storages.Editable;

                    settings.EnableSMS = pol.Settings.EnableSMS;

                    settings.UploadRequests = pol.Settings.UploadRequests;

                    settings.HomingDays = pol.Settings.HomingDays;
                    settings.MaxDuration = pol.Settings.MaxDuration;
                    settings.ViewOnlyTypes = pol.Settings.ViewOnlyTypes;
                    settings.ViewOnlySupported = pol.Settings.ViewOnlySupported;
                    settings.ThumbnailSupportedExtensions = pol.Settings.ThumbnailSupportedExtensions;
                    settings.DocumentTagsConfigured = pol.Settings.DocumentTagsConfigured;
                    settings.DesktopSync = pol.Settings.DesktopSync;
                    settings.TLSProtocolForClientApps = pol.Settings.TLSProtocolForClientApps;
                    settings.ShareTermsAndConditions = pol.Settings.ShareTermsAndConditions;
                    settings.OTPLabel = pol.Settings.ShareFROTPLabel;

                    // Without this block the upload-request fields keep their earlier values.
                    if (pol.Settings.RequestForFileUpload != null)
                    {
                        settings.MaxUploadFileSize = pol.Settings.RequestForFileUpload.FileSize;
                        settings.FileSizeRequired = pol.Settings.RequestForFileUpload.FileSizeRequired;
                        settings.MaxUploadNumber = pol.Settings.RequestForFileUpload.NumberOfUpload;
                        settings.FileExtensionRequired = pol.Settings.RequestForFileUpload.FileExtensionRequired;
                        settings.FileExtensions = pol.Settings.RequestForFileUpload.FileExtensions;

                        settings.OtpRequiredForUploadRequest = pol.Settings.RequestForFileUpload.OtpRequired;
                        settings.ExpireRequiredForUploadRequest = pol.Settings.RequestForFileUpload.ExpireRequired;
                        settings.NumberOfUploadRequired = pol.Settings.RequestForFileUpload.NumberOfUploadRequired;
                        settings.FileSizeMeasure = pol.Settings.RequestForFileUpload.FileSizeMeasure;
                        settings.DefaultURDuration = pol.Settings.RequestForFileUpload.DefaultURDuration;
                        settings.WhiteList = pol.Settings.RequestForFileUpload.WhiteList;
                        settings.FileRequestNotifications =
                            pol.Settings.RequestForFileUpload.Notifications;          
                        settings.OTPFormats = pol.Settings.RequestForFileUpload.OTPFormats;
                    }

                    if (pol.Settings.SupportedStorages != null)
                    {
                        foreach (StorageProp storageProp in pol.Settings.SupportedStorages)
                        {
                            // Replaces by StorageType: the existing entry for a type is removed
                            // before the new one is added. Types the policy does not list keep
                            // their entries.
                            config.StorageProperties.RemoveAll(sp => sp.StorageType == storageProp.StorageType);
                            config.StorageProperties.Add(storageProp.ToStorageProperties());
                        }
                    }

                    // A null template list keeps the previous templates rather than clearing them.
                    if (pol.Settings.NewDocuments != null)
                    {
                        settings.NewDocuments = pol.Settings.NewDocuments;
                    }

                    // Checked inside the Settings block, so drive categories are updated only when
                    // pol.Settings is present.
                    if (pol.DriveCategories != null)
                    {
                        config.DriveCategories = pol.DriveCategories;
                    }

                    string passcode = null;
                    SettingsStorages storages = null;
                    try
                    {
                        // hide secrets before the settings are written to the log
                        if (pol.Settings.Passcode != null)
                        {
                            passcode = pol.Settings.Passcode.Value;
                            pol.Settings.Passcode.Value = "***";
                        }

                        storages = pol.Settings.Storages;
                        // Swapped for an empty instance so the storage data stays out of the
                        // serialized log text.
                        pol.Settings.Storages = new SettingsStorages();

                        Logger.LogD("Policy.Settings - {0}", XmlUtil.SerializeToXml(pol.Settings, true));
                    }
                    finally
                    {
                        // Restored in finally, so pol is intact even when serialization throws.
                        if (pol.Settings.Passcode != null)
                        {
                            pol.Settings.Passcode.Value = passcode;
                        }
                        pol.Settings.Storages = storages;

                        // Any value other than Auto or TLS12 (that is TLS10) maps to TLS 1.0.
                        TlsProtocolMode tlsMode = settings.TLSProtocolForClientApps == TLSProtocolForClientAppsType.Auto
                            ? TlsProtocolMode.Auto
                            : settings.TLSProtocolForClientApps == TLSProtocolForClientAppsType.TLS12
                                ? TlsProtocolMode.TLS12
                                : TlsProtocolMode.TLS10;

                        // Placed in finally, so the TLS mode is applied even when log
                        // serialization fails; Wait blocks until the provider has finished.
                        _networkStatusProvider.SetTlsProtocolConnection(tlsMode, settings.Url).Wait();
                    }
                }

                // When IsVersion_8_1_0 is false, the single DrivePolicy_v0 goes to every
                // configured storage, shared ones included, as one DrivePolicySettings instance
                // assigned to each.
                if (!_apiVersionProvider.IsVersion_8_1_0() && pol.DrivePolicy_v0 != null)
                {
                    DrivePolicySettings spSitesPolicy = new DrivePolicySettings(pol.DrivePolicy_v0);
                    // set same policy for all storages
                    config.Storages.ForEach(s => { s.PolicySettings = spSitesPolicy;  });
                    
                }

                // Persists everything set above, including the StorageProperties and
                // DriveCategories replacements.
                Configuration.Save();
                Logger.LogI("Finish");
            }
            catch (Exception ex)
            {
                // Errors are reported as messages rather than rethrown.
                _messenger.Send<ProcessErrorMessage>(new ProcessErrorMessage()
                {
                    Error = ex
                });
            }
        }
    }
}
