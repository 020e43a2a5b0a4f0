/*
 * Checks and migrates the local downloads database that syncing relies on. DatabaseUpgrade runs
 * four migration steps, each gated on the stored upgrade-from version in SyncStateSettings. It
 * marks the migration finished when any step did work, then makes sure every configured storage
 * has a root SyncOptions row. GetInvalidDownloadFiles compares each Files record with the disk
 * under the sync root and reports entries whose folder or file is missing or whose size differs.
 * All database access goes through the downloads context supplied by the injected helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using DorviVio.Windows.Sync.ViewModel.LocalDbRepair;
using System.Text.RegularExpressions;

namespace DorviVio.Windows.Sync.Services
{
    /// <summary>
    /// The class-level PostSharp Log aspect adds entry and exit logging to the methods of this
    /// class, alongside the explicit Logger calls.
    /// </summary>
    [PostSharp.Patterns.Diagnostics.Log]
    public class LocalDbRepairService
    {
        /// <summary>
        /// Source of the downloads database context; every DownloadsDb access goes through it.
        /// </summary>
        private IDbContextHelper _dbContextHelper;
        /// <summary>
        /// Local sync root taken from CommonService.RootPath; each record's Name is joined onto it
        /// to find the matching file or folder on disk.
        /// </summary>
        private string _esFolder;

        /// <summary>
        /// Each access calls DownloadsDb() again. The methods below copy it into a local dFiles so
        /// that the reads, edits and SaveChanges of one step all go through the same returned
        /// object.
        /// </summary>
        private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();

        public LocalDbRepairService(IDbContextHelper dbContextHelper, CommonService commonService)
        {
            _dbContextHelper = dbContextHelper;
            _esFolder = commonService.RootPath;
        }

        /// <summary>
        /// Entry point for migration: runs the version-gated steps, records completion, then always
        /// runs CheckRepairSyncOptions. Exceptions from any step reach the caller unchanged.
        /// </summary>
        public void DatabaseUpgrade()
        {
            try
            {
                // The non-short-circuit | makes all four steps run even after one returns true.
                // Each step checks its own gate. Example: with upgrade-from 2 and current 4, the
                // TZ step (needs 0) and the LastEventId step (needs <= 1) return false, while the
                // MS Office and folder-settings steps (<= 2 and <= 3) run and return true. The &&
                // still skips every step when upgrade-from is not below current.
                if (SyncStateSettings.DB_UPGRADE_FROM_VERSION < SyncStateSettings.CURRENT_VERSION
                    && (TZDatabaseUpgrade() | LastEventIdUpgrade() | RemoveMSOfficeTempFiles() | RemoveFolderSettingsForStoragesWithoutEndSeparator()))
                {
                    // Int32.MaxValue fails the == 0 and <= 1..3 gates of every step and the outer
                    // < CURRENT_VERSION test, so later calls skip migration. If all four steps
                    // return false, the value is left as it is.
                    SyncStateSettings.DB_UPGRADE_FROM_VERSION = Int32.MaxValue;
                }
                // Runs on every call, outside the version gate, so a missing storage root row is
                // restored even when no migration is pending.
                CheckRepairSyncOptions();
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Makes sure each configured storage has a SyncOptions row for its root URL, stored
        /// without a trailing separator. A new row is created as a folder that is not synced. Rows
        /// that already exist are left unchanged.
        /// </summary>
        void CheckRepairSyncOptions()
        {
            try
            {
                var dFiles = DownloadsDb;
                foreach (var storage in GalsaRio.Common.Config.SettingsBase<Configuration>.Instance.Storages)
                {
                    var url = storage.Url.TrimEnd(storage.PathSeparator.ToCharArray());
                    var syncOptions = dFiles.FindOneSyncOptionsByUrl(url);
                    if (syncOptions == null)
                    {
                        syncOptions = new SyncOptions()
                        {
                            FileUrl = url,
                            IsFolder = true,
                            IsSynced = false,
                        };
                        dFiles.AddSyncOptions(syncOptions);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Walks the conflict records of the LookingForUpdate and Uploading types and logs those
        /// whose local file no longer exists under the sync root. It only logs and changes no
        /// records.
        /// </summary>
        private void CheckConflictedFiles()
        {
            try
            {
                // ToList takes a snapshot of the Conflicts set before the loop walks it.
                foreach (var f in DownloadsDb.Conflicts.ToList())
                {
                    if (f.ConflictType == ConflictType.LookingForUpdate || f.ConflictType == ConflictType.Uploading)
                    {
                        var localFile = Path.Combine(_esFolder, f.Name);
                        if (!File.Exists(localFile))
                        {
                            this.LogI("Conflict file was delete or renamed by user - " + f.Name);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Migration to version 4: deletes FolderSettings rows whose URL equals a storage URL with
        /// its trailing separator removed. All matches from every storage are saved in one
        /// SaveChanges.
        /// </summary>
        public bool RemoveFolderSettingsForStoragesWithoutEndSeparator()
        {
            try
            {
                // Runs only when migrating from version 3 or earlier to version 4 or later;
                // otherwise returns false without touching the database.
                if (SyncStateSettings.DB_UPGRADE_FROM_VERSION <= 3 && SyncStateSettings.CURRENT_VERSION >= 4)
                {
                    var config = GalsaRio.Common.Config.SettingsBase<Configuration>.Instance;
                    var dFiles = DownloadsDb;

                    Logger.Debug("***** Iterate storages...");
                    config.Storages.ForEach(storage =>
                    {
                        Logger.Debug("===== Storage {0} / {1} / {2}", storage.Name, storage.StorageType, storage.Url);
                        var folderUrl = storage.Url.Substring(0, storage.Url.Length - storage.PathSeparator.Length);
                        Logger.Debug("====== Search for FolderSettings item which has not trailing separator - {0}", folderUrl);
                        folderUrl = folderUrl.ToLower();
                        var fToRemove = dFiles.FoldersSettings.Where(f => f.FolderUrl.ToLower() == folderUrl).ToList();
                        Logger.Debug("====== Found - {0}", fToRemove.Count);
                        fToRemove
                        .ToList()
                        .ForEach(fs =>
                        {
                            Logger.Debug("------- Deleting {0}", fs.FolderUrl);
                            dFiles.FoldersSettings.Remove(fs);
                        });
                    });

                    // Returns true whenever the gate passed, even if no storage had a matching
                    // row, so DatabaseUpgrade still counts the step as done.
                    dFiles.SaveChanges();
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Migration to version 3: deletes Files records and non-folder SyncOptions whose name is
        /// exactly eight hexadecimal characters, then saves once.
        /// </summary>
        public bool RemoveMSOfficeTempFiles()
        {
            try
            {
                if (SyncStateSettings.DB_UPGRADE_FROM_VERSION <= 2 && SyncStateSettings.CURRENT_VERSION >= 3)
                {
                    // The pattern is anchored only at the end. Each use adds its own prefix: "^"
                    // for bare file names, or an escaped separator for URLs.
                    string rxFilename = "[0-9a-f]{8}$";
                    // Because of the ^ anchor and IgnoreCase, the whole FileName must be eight hex
                    // digits in either case. "1A2B3C4D" matches; "1a2b3c4d.docx" and "report" do
                    // not.
                    Regex rxFile = new Regex("^" + rxFilename, RegexOptions.IgnoreCase);

                    var dFiles = DownloadsDb;

                    Logger.Debug("***** Search for MSOffice temp files in Files...");
                    // The whole Files table is loaded with ToList, and the regex then filters it
                    // in memory.
                    var filesToRemove = dFiles.Files.ToList().FindAll(f => rxFile.IsMatch(f.FileName));
                    Logger.Debug("***** {0} MSOffice temp files found", filesToRemove.Count);
                    filesToRemove.ForEach(f =>
                    {
                        Logger.Debug("------ deleteing {0}", f.Name);
                        dFiles.RemoveFile(f.Name, false);
                    });

                    Logger.Debug("***** Search for MSOffice temp files in SyncOptions...");
                    SettingsBase<Configuration>.Instance.Storages.ForEach(drive =>
                    {
                        Logger.Debug("++++++ Drive - {0} ({1})", drive.Name, drive.Url);
                        // The leading backslash escapes the separator's first character, so "/"
                        // gives \/[0-9a-f]{8}$. This matches a URL whose last segment is the eight
                        // hex characters. Because nothing anchors the start, the rest of the path
                        // can be anything.
                        Regex rxSyncOp = new Regex(@"\" + drive.PathSeparator + rxFilename, RegexOptions.IgnoreCase);

                        // Only sync options returned for the drive's URL are checked, and folders
                        // are excluded by !so.IsFolder, so a folder with a hex name is kept.
                        var sOpToRemove = dFiles.FindAllSyncOptionsStartsWith(drive.Url).FindAll(so => !so.IsFolder && rxSyncOp.IsMatch(so.FileUrl));
                        Logger.Debug("****** {0} MSOffice temp sync options found", sOpToRemove.Count);
                        sOpToRemove.ForEach(so =>
                        {
                            Logger.Debug("------- deleteing {0}", so.FileUrl);
                            dFiles.RemoveSyncOptions(so.FileUrl);
                        });
                    });

                    // One SaveChanges covers both the Files removals and the SyncOptions removals.
                    dFiles.SaveChanges();
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Migration to version 2: stamps every FolderSettings and RestrictedFolders row with the
        /// highest server event id found in the database.
        /// </summary>
        public bool LastEventIdUpgrade()
        {
            try
            {
                if (SyncStateSettings.DB_UPGRADE_FROM_VERSION <= 1 && SyncStateSettings.CURRENT_VERSION >= 2)
                {
                    Logger.Debug("***** Upgrade from LastSyncTime/GetLastXSec (7.2.1.9-) to LastEventId (7.2.2+) detected, upgrading DB...");

                    var dFiles = DownloadsDb;

                    Logger.Debug("***** Looking for Max EventId ...");
                    // If the maximum is zero or less, no row is changed and nothing is saved, but
                    // the method still returns true, so the step counts as done.
                    long lastEventId = dFiles.MaxServerEvent();
                    Logger.Debug("***** Max EventId = {0}", lastEventId);
                    if (lastEventId > 0)
                    {
                        Logger.Debug("***** Processing DownloadsDB.FolderSettings table ...");
                        var a = dFiles.FoldersSettings.ToList();
                        a.ForEach(fs =>
                        {
                            // The long maximum is narrowed with an (int) cast because LastEventId
                            // is assigned as an int.
                            fs.LastEventId = (int)lastEventId;
                        });
                        Logger.Debug("***** DownloadsDB.FolderSettings table, {0} - records processed", a.Count);

                        Logger.Debug("***** Processing DownloadsDB.RestrictedFolders table...");
                        var b = dFiles.RestrictedFolders.ToList();
                        b.ForEach(rf =>
                        {
                            rf.LastEventId = (int)lastEventId;
                        });
                        Logger.Debug("***** DownloadsDB.RestrictedFolders table, {0} - records processed", b.Count);

                        dFiles.SaveChanges();
                    }

                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Migration to version 1: converts the stored sync times of folders and restricted
        /// folders, and the local modification times of files and files in progress, to UTC. A bad
        /// row is logged and skipped, and the rest of the table is still processed.
        /// </summary>
        public bool TZDatabaseUpgrade()
        {
            try
            {
                // Unlike the other steps, this one needs the upgrade-from value to be exactly 0.
                if (SyncStateSettings.DB_UPGRADE_FROM_VERSION == 0 && SyncStateSettings.CURRENT_VERSION >= 1)
                {
                    Logger.LogD("***** Upgrade from NON-UTC (5.2.167.0-) to UTC (5.2.167.11+) detected, upgrading DB...");

                    var dFiles = DownloadsDb;
                    int rowCount = 0;

                    Logger.LogD("***** Processing DownloadsDB.FolderSettings table...");
                    rowCount = 0;
                    foreach (var f in dFiles.FoldersSettings)
                    {
                        try
                        {
                            // DateTime.MinValue is treated as "not set": such rows are skipped and
                            // not counted.
                            if (f.LastSyncTime != DateTime.MinValue)
                            {
                                dFiles.UpdateFolderSettings(f,
                                    fs =>
                                    {
                                        var fstime = fs.LastSyncTime;
                                        // A value already of Utc kind is rebuilt from its parts,
                                        // which drops ticks below one millisecond. Any other kind
                                        // goes through ToUniversalTime, which treats Unspecified
                                        // as local time. For example, 10:00 on a UTC+2 machine
                                        // becomes 08:00 UTC.
                                        if (fstime.Kind == DateTimeKind.Utc)
                                            fs.LastSyncTime = new DateTime(fstime.Year, fstime.Month, fstime.Day, fstime.Hour, fstime.Minute, fstime.Second, fstime.Millisecond, DateTimeKind.Utc);
                                        else
                                            fs.LastSyncTime = fstime.ToUniversalTime();
                                        // A converted time later than now is clamped to the
                                        // current UTC time.
                                        if (fs.LastSyncTime > DateTime.UtcNow)
                                            fs.LastSyncTime = DateTime.UtcNow;
                                    }
                                );
                                // Counts only rows whose update call returned without throwing;
                                // the total is logged after the loop.
                                rowCount++;
                            }
                        }
                        catch (Exception e)
                        {
                            // Catching per row lets one failing record be logged with its URL and
                            // time without aborting the rest of the table.
                            Logger.LogE("!!!!! DownloadsDB.FolderSettings info: {0}, LastSyncTime: {1}", e, f.FolderUrl, f.LastSyncTime);
                        }
                    }
                    Logger.LogD("***** DownloadsDB.FolderSettings table, {0} - records processed", rowCount);

                    Logger.LogD("***** Processing DownloadsDB.RestrictedFolders table...");
                    rowCount = 0;
                    foreach (var f in dFiles.RestrictedFolders)
                    {
                        try
                        {
                            if (f.LastSyncTime != DateTime.MinValue)
                            {
                                dFiles.UpdateRestrictedFolder(f,
                                    rf =>
                                    {
                                        var rftime = rf.LastSyncTime;
                                        if (rftime.Kind == DateTimeKind.Utc)
                                            rf.LastSyncTime = new DateTime(rftime.Year, rftime.Month, rftime.Day, rftime.Hour, rftime.Minute, rftime.Second, rftime.Millisecond, DateTimeKind.Utc);
                                        else
                                            rf.LastSyncTime = rftime.ToUniversalTime();
                                        if (rf.LastSyncTime > DateTime.UtcNow)
                                            rf.LastSyncTime = DateTime.UtcNow;
                                    }
                                );
                                rowCount++;
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.LogE("!!!!! DownloadsDB.RestrictedFolder info: {0}, LastSyncTime: {1}", e, f.FolderUrl, f.LastSyncTime);
                        }
                    }
                    Logger.LogD("***** DownloadsDB.RestrictedFolders table, {0} - records processed", rowCount);

                    Logger.LogD("***** Processing DownloadsDB.Files table...");
                    rowCount = 0;
                    // The root path is copied into a local for use inside the update lambda.
                    var local = _esFolder;
                    foreach (var f in dFiles.Files)
                    {
                        try
                        {
                            if (f.LocalLMT != DateTime.MinValue)
                            {
                                dFiles.UpdateFile(f,
                                    dbf =>
                                    {
                                        var fstime = dbf.LocalLMT;
                                        if (fstime.Kind == DateTimeKind.Utc)
                                            dbf.LocalLMT = new DateTime(fstime.Year, fstime.Month, fstime.Day, fstime.Hour, fstime.Minute, fstime.Second, fstime.Millisecond, DateTimeKind.Utc);
                                        else
                                            dbf.LocalLMT = fstime.ToUniversalTime();
                                        // A future LocalLMT is replaced with the file's real
                                        // last-write time in UTC when the file exists on disk, and
                                        // with the current time otherwise.
                                        if (dbf.LocalLMT > DateTime.UtcNow)
                                        {
                                            var lf = Path.Combine(local, dbf.Name);
                                            if (File.Exists(lf))
                                                dbf.LocalLMT = File.GetLastWriteTimeUtc(lf);
                                            else
                                                dbf.LocalLMT = DateTime.UtcNow;
                                        }
                                    }
                                );
                                rowCount++;
                            }
                        }
                        catch (Exception e)
                        {
                            // ServerLMT and ServerCreationTime are stored as Unix timestamps, so
                            // they are converted to DateTime only for this log line.
                            Logger.LogE("!!!!! File info: {0}, ServerSize: {1}, Local Size: {2}, ServerLMT: {3}, ServerCT: {4}, LocalLMT: {5}",
                                e, f.Name, f.ServerSize, f.LocalSize, DateTimeUtil.DateTimeFromUnixTimestamp(f.ServerLMT), DateTimeUtil.DateTimeFromUnixTimestamp(f.ServerCreationTime), f.LocalLMT);
                        }
                    }
                    Logger.LogD("***** DownloadsDB.Files table, {0} - records processed", rowCount);

                    Logger.LogD("***** Processing DownloadsDB.FilesInProgress table...");
                    rowCount = 0;
                    // FilesInProgress uses the same conversion as Files, except that a future time
                    // is always clamped to now, with no disk lookup.
                    foreach (var f in dFiles.FilesInProgress)
                    {
                        try
                        {
                            if (f.LocalLMT != DateTime.MinValue)
                            {
                                dFiles.UpdateFileInProgress(f,
                                    dbf =>
                                    {
                                        var fstime = dbf.LocalLMT;
                                        if (fstime.Kind == DateTimeKind.Utc)
                                            dbf.LocalLMT = new DateTime(fstime.Year, fstime.Month, fstime.Day, fstime.Hour, fstime.Minute, fstime.Second, fstime.Millisecond, DateTimeKind.Utc);
                                        else
                                            dbf.LocalLMT = fstime.ToUniversalTime();
                                        if (dbf.LocalLMT > DateTime.UtcNow)
                                            dbf.LocalLMT = DateTime.UtcNow;
                                    }
                                );
                                rowCount++;
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.LogE("!!!!! File info: {0}, ServerSize: {1}, Local Size: {2}, ServerLMT: {3}, ServerCT: {4}, LocalLMT: {5}",
                                e, f.Name, f.ServerSize, f.LocalSize, DateTimeUtil.DateTimeFromUnixTimestamp(f.ServerLMT), DateTimeUtil.DateTimeFromUnixTimestamp(f.ServerCreationTime), f.LocalLMT);
                        }
                    }
                    Logger.LogD("***** UploadsDB.FilesInProgress table, {0} - records processed", rowCount);

                    // This method calls SaveChanges nowhere; each row change is made through the
                    // Update* helper calls above.
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Read-only check of the Files table against the disk. A folder record is reported as
        /// NotExist when its directory is missing. A file record is reported as NotExist when its
        /// file is missing, or as SizeDifferent, carrying the actual write time and length, when
        /// the file's length differs from LocalSize.
        /// </summary>
        public List<LocalDbRepairFileInfo> GetInvalidDownloadFiles()
        {
            var invalidFiles = new List<LocalDbRepairFileInfo>();
            foreach (var f in DownloadsDb.Files)
            {
                // If Name is an absolute path, Path.Combine returns Name unchanged and the root is
                // ignored.
                var localPath = Path.Combine(_esFolder, f.Name);
               
                LocalDbRepairFileInfo invalidFileInfo = null;

                if (f.IsFolder)
                {
                    if (!Directory.Exists(localPath))
                    {
                        // Missing entries carry DateTime.MinValue and size 0, because there is
                        // nothing on disk to measure.
                        invalidFileInfo = new LocalDbRepairFileInfo(f, LocalDbRepairFileStatus.NotExist, DateTime.MinValue, 0);
                    }
                }
                else
                {
                    if (!File.Exists(localPath))
                    {
                        invalidFileInfo = new LocalDbRepairFileInfo(f, LocalDbRepairFileStatus.NotExist, DateTime.MinValue, 0);
                    }
                    else
                    {
                        // The write time is read only to be reported; a file whose size matches is
                        // not flagged, however its time differs.
                        var locaLastWriteTimeUtc = File.GetLastWriteTimeUtc(localPath);
                        var localfileInfo = new FileInfo(localPath);
                        if (f.LocalSize != localfileInfo.Length)
                        {
                            invalidFileInfo = new LocalDbRepairFileInfo(f, LocalDbRepairFileStatus.SizeDifferent, locaLastWriteTimeUtc, localfileInfo.Length);
                        }
                    }
                }
                // Entries that match the disk leave invalidFileInfo null and are left out of the
                // result.
                if (invalidFileInfo != null)
                {
                    invalidFiles.Add(invalidFileInfo);
                }
            }
            return invalidFiles;
        }
    }
}
