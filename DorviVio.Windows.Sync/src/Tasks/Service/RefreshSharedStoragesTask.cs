/*
 * Compares the shared storages reported by the server with the shared storages kept in local
 * configuration, and passes the differences to the provisioning service. Process lets only one
 * refresh run at a time by taking a static lock that every instance shares. A task that had to
 * wait for that lock may skip its refresh. DoCheckRefreshSharedStorages fetches and converts the
 * server list. ProcessSharedStorages then sorts each storage into a Created, Deleted, Renamed or
 * Changed record, and the resulting list is sent to ApplyChangesSites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Attributes;
using DorviVio.Windows.FileActivity.Tasks;

using GalsaRio.Common.Config;
using GalsaRio.Log;

namespace DorviVio.Windows.Sync.Tasks.Service
{
    [Priority(Priority = Priority.High)]
    public class RefreshSharedStoragesTask : FileActivityTask
    {
        private IApiVersionProvider _apiVersionProvider;

        private ShareSoapHandler _shareSoapHandler;
        private SyncProvisionService _syncProvisionService;
        /// <summary>
        /// Static, so one lock covers every instance of this task: two refreshes never run their
        /// diff and apply steps at the same time.
        /// </summary>
        private static object oRefreshSharedStoragesLock = new object();

        public RefreshSharedStoragesTask(DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem item,
                SyncProvisionService syncProvisionService,
                IApiVersionProvider apiVersionProvider,
                ShareSoapHandler shareSoapHandler)
            : base(item)
        {
            _syncProvisionService = syncProvisionService;
            _apiVersionProvider = apiVersionProvider;
            _shareSoapHandler = shareSoapHandler;
        }

        protected override void Process()
        {
            // Returns before logging or taking the lock, so no refresh happens at all in this
            // case.
            if (_apiVersionProvider.IsV13) //yet not supported
            {
                return;
            }

            this.LogI(" ***** START. Shared Storages refresh ***** ");

            // Set to true only when the first TryEnter fails, meaning another refresh held the
            // lock; that refresh may already have added the drive this task was queued for.
            bool withSharedDriveId = false;
            bool lockTaken = false;
            while (!lockTaken)
            {
                // TryEnter without a timeout returns at once, so the loop polls once a second
                // instead of blocking, and logs on each failed try.
                Monitor.TryEnter(oRefreshSharedStoragesLock, ref lockTaken);
                if (lockTaken)
                {
                    break;
                }
                this.LogI("Another thread already refreshing shared drives, waiting...");
                withSharedDriveId = true;
                System.Threading.Thread.Sleep(1000);
            }
            try
            {
                // A task that got the lock on its first try always refreshes. A task that waited
                // refreshes only if its parameters name a drive that is still missing. Example: it
                // waited, SharedDriveId is 5, and configuration holds a shared storage with Id 5,
                // so needRefresh is false. A waited task whose parameters give no id or guid, or
                // are another type, stays at false and skips.
                bool needRefresh = !withSharedDriveId;
                if (withSharedDriveId && Item.Parameters is RefreshSharedStoragesItemParameters param)
                {
                    if (param?.SharedDriveId != null)
                    {
                        // The Id is checked first; the guid is checked only when the Id is null.
                        needRefresh = !SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance.Storages.Exists(s => s.IsShared && s.Id == param.SharedDriveId.Value);
                    }
                    else if (param?.SharedDriveGuid != null)
                    {
                        needRefresh = !SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance.Storages.Exists(s => s.IsShared && param.SharedDriveGuid.Value.Equals(s.ShareGuid));
                    }
                }
                if (needRefresh)
                {
                    DoCheckRefreshSharedStorages();
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(oRefreshSharedStoragesLock);
                this.LogI(" ***** END. Shared Storages refresh ***** ");

            }
        }

        private void DoCheckRefreshSharedStorages()
        {
            this.LogI(" ***** Shared Storages refresh ***** ");
            try
            {
                // When this check fails, the method logs the current WsVersion and returns without
                // fetching anything.
                if (!_apiVersionProvider.IsVersion_7_1_1())
                {
                    this.LogI(" ***** Backend version {0} is not supported! ***** ", SoapManager.Instance.WsVersion);
                    return;
                }

                // Blocks on the task's Result; any failure, wrapped in an AggregateException, is
                // caught below and only logged.
                List<SharedStorageExtended> drives = _shareSoapHandler.GetSharedStorages(true, null, true).Result;
                this.LogI(" ***** Recieved storage, Count - {0} ***** ", drives.Count);

                if (drives != null)
                {
                    List<StorageInfo> sharedStorages = drives.ConvertAll(s => s.ToStorageInfo());

                    // When this check is false, every received storage takes the PolicySettings of
                    // the first configured storage. If configuration has no storages, the policies
                    // from the conversion are kept.
                    if (!_apiVersionProvider.IsVersion_8_1_0())
                    {
                        var config = SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance;

                        if (config.Storages.Count > 0)
                        {
                            var desktopSyncPolicy = config.Storages[0].PolicySettings;
                            sharedStorages.ForEach(s => s.PolicySettings = desktopSyncPolicy);
                        }
                    }

                    // ProcessSharedStorages returns null when its outer block fails, and that
                    // value is passed on to ApplyChangesSites as it is.
                    var storagesList = ProcessSharedStorages(sharedStorages);
                    _syncProvisionService.ApplyChangesSites(storagesList);
                }
            }
            catch (Exception e)
            {
                this.LogE(e);
            }
            finally
            {
                this.LogI(" ***** Finish ***** ");
            }
        }

        /// <summary>
        /// Returns one change record per difference, matching storages by Id only. It returns an
        /// empty list when sharedStorages is null and null on an unexpected failure. It also sets
        /// DesktopSync to false on the passed-in policies when the user's DesktopSync setting is
        /// off.
        /// </summary>
        public List<StorageChangeInfo> ProcessSharedStorages(List<StorageInfo> sharedStorages)
        {
            GalsaRio.Log.Logger.LogI("Start");

            List<StorageChangeInfo> changedSites = null;
            try
            {
                changedSites = new List<StorageChangeInfo>();

                DorviVio.Windows.Common.Config.Configuration config = SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance;
                List<StorageSettings> receivedStorages = new List<StorageSettings>();
                // Only configuration entries with IsShared set take part, so non-shared storages
                // are never reported as Deleted.
                receivedStorages.AddRange(config.Storages.FindAll(s => s.IsShared));

                Logger.LogI("config.SpSites.Count: {0}, receivedStorages: {1}", config.Storages.Count, receivedStorages.Count);

                if (sharedStorages != null)
                {

                    Logger.Info("sharedStorages.Count: {0}", sharedStorages.Count);

                    // Deletion pass: each local shared storage whose Id is absent from the server
                    // list becomes a Deleted record. Each item has its own try, so one bad entry
                    // is logged and skipped without stopping the others.
                    foreach (StorageSettings localStor in receivedStorages)
                    {
                        try
                        {
                            if (sharedStorages.Find(s => s.Id == localStor.Id) == null)
                            {
                                StorageChangeInfo changeInfo = localStor.ToStorageChangeInfo(StorageChangeAction.Deleted);
                                changedSites.Add(changeInfo);
                            }

                        }
                        catch (Exception e1)
                        {
                            Logger.Error(e1);
                        }
                    }

                    if (!config.UserSettings.DesktopSync)
                    {
                        // This runs before the comparison below, so the PolicySettings.Equals
                        // check sees the forced false value and does not flag a storage as Changed
                        // only because the server allows desktop sync.
                        sharedStorages.ForEach(ss => { ss.PolicySettings.DesktopSync = false; });
                    }

                    foreach (StorageInfo sharedStor in sharedStorages)
                    {
                        try
                        {
                            Logger.LogI("Storage - " + sharedStor.Name);
                            // A received storage with no local entry of the same Id becomes
                            // Created.
                            StorageSettings localStor = receivedStorages.Find(s => s.Id == sharedStor.Id);
                            if (localStor == null)
                            {
                                StorageChangeInfo changeInfo = sharedStor.ToStorageChangeInfo(StorageChangeAction.Created);
                                changedSites.Add(changeInfo);
                            }
                            else
                            {
                                // A different name or URL gives a Renamed record that carries the
                                // old RemoteName. This branch comes first, so a storage that was
                                // renamed and also had its access changed in the same refresh is
                                // reported only as Renamed.
                                if (localStor.RemoteName.Equals(sharedStor.Name) == false || localStor.Url.Equals(sharedStor.Url) == false)
                                {
                                    StorageChangeInfo changeInfo = sharedStor.ToStorageChangeInfo(StorageChangeAction.Renamed, localStor.RemoteName);
                                    changedSites.Add(changeInfo);
                                }
                                else if (localStor.Access == sharedStor.Access
                                    && localStor.IsAllowDownload == sharedStor.IsAllowDownload
                                    && localStor.IsAllowWebEdit == sharedStor.IsAllowWebEdit
                                    && localStor.CheckOutSupported == sharedStor.IsCheckOutSupported
                                    && localStor.VersioningSupported == sharedStor.IsVersionsSupported
                                    && (localStor.ShareGuid == sharedStor?.ShareGuid)
                                    && localStor.StorageSpaceId == sharedStor.StorageSpaceId
                                    && localStor.SharedStorageOwner == sharedStor.SharedStorageOwner
                                    && localStor.IsBackgroundOperationsRequired == sharedStor.IsBackgroundOperationsRequired
                                    && localStor.IsDeltaSyncSupported == sharedStor.IsDeltaSyncSupported
                                    && localStor.DeltaSyncSizeLimit == sharedStor.DeltaSyncSizeLimit
                                    && localStor.PolicySettings.Equals(sharedStor.PolicySettings)
                                    && localStor.UserStorageProperties.Equals(sharedStor.UserStorageProperties))
                                {
                                    //unchanged
                                }
                                else
                                {
                                    // Reached when any of the compared properties differs,
                                    // including policy or user storage properties, while the name
                                    // and URL are the same.
                                    StorageChangeInfo changeInfo = sharedStor.ToStorageChangeInfo(StorageChangeAction.Changed);
                                    changedSites.Add(changeInfo);
                                }
                            }

                        }
                        catch (Exception e1)
                        {
                            Logger.Error(e1);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An outer failure throws away any records already gathered rather than returning
                // a partial list; item failures inside the loops only drop that item.
                changedSites = null;
                Logger.Error(e);
            }
            // Logs "<null>" instead of a count when the outer failure path ran.
            GalsaRio.Log.Logger.LogI("Finish. ChangedSites.Count - {0}", changedSites == null ? "<null>" : changedSites.Count.ToString());
            return changedSites;
        }
    }
}
