/*
 * Holds one folder tree per drive, keyed by drive Id, and merges incoming folder listings into it.
 * AddDrive stores or replaces a root and raises driveAdded. ProcessFolder locates the target
 * folder, appends children it lacks and raises folderUpdated. Listings for drive Ids not yet added
 * are dropped, so AddDrive must come first.
 */
using DorviVio.Desktop.UI.Support.Entity;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace DorviVio.Desktop.UI.Support.Provider
{
    #region SyncTraceDataProvider
    /// <summary>
    /// Provider for SyncTraceWindow data 
    /// </summary>
    public class SyncTraceDataProvider
    {
        private ILogger<SyncTraceDataProvider> _logger;

        private Dictionary<string, DriveDataEntity> _drives
            = new Dictionary<string, DriveDataEntity>();

        public IEnumerable<DriveDataEntity> Drives
        {
            get
            {
                return _drives.Values;
            }
        }

        public event Action<DriveDataEntity> driveAdded;
        public event Action<string, FolderDataEntity> folderUpdated;

        public SyncTraceDataProvider(ILogger<SyncTraceDataProvider> logger)
        {
            _logger = logger;
        }

        private void OnDriveAdded(DriveDataEntity drive)
        {
             driveAdded?.Invoke(drive);
        }

        private void OnFolderUpdated(string driveId, FolderDataEntity folder)
        {
            folderUpdated?.Invoke(driveId, folder);
        }

        public void AddDrive(DriveDataEntity drive)
        {
            // A second add for the same Id replaces the entry, discarding the earlier tree.
            if( _drives.ContainsKey(drive.Drive.Id))
            {
                _drives.Remove(drive.Drive.Id);
            }
            _drives.Add(drive.Drive.Id, drive);

            OnDriveAdded(drive);
        }
        public void ProcessFolder(string driveId, FolderDataEntity folder)
        {
            if (!_drives.ContainsKey(driveId))
                return;

            var drive = _drives[driveId];
            // A listing whose Url equals the drive's Name targets the root itself; any other is
            // searched for by Url.
            FolderDataEntity subFolder = folder.Url.Equals(drive.Name) ? drive : FindFolder(drive, folder.Url);
            if(subFolder != null)
            {
                // filter exiting items
                var items = new List<SyncTraceDataEntity>(folder.Items);
                // Drops incoming children whose Url an existing child already has: existing a/x,
                // a/y and incoming a/y, a/z leave only a/z.
                foreach (var item in subFolder.Items)
                {
                    var found = items.Find((c) =>
                    {
                        return c.Url.Equals(item.Url);
                    });

                    if (found != null)
                    {
                        items.Remove(found);
                    }
                }

                items.ForEach(item =>
                {
                    subFolder.Add(item);
                });

                // Raised even when nothing was added, with the whole target folder.
                OnFolderUpdated(driveId, subFolder);
            }
        }

        /// <summary>
        /// Depth-first search that descends only into subfolders whose Url prefixes the wanted Url,
        /// returning the first exact match or null.
        /// </summary>
        private FolderDataEntity FindFolder(FolderDataEntity entity, string folderUrl)
        {
            foreach (var item in entity.Items)
            {
                if(item is FolderDataEntity subFolder)
                {
                    if(subFolder.Url.Equals(folderUrl))
                    {
                        return subFolder;
                    }
                    else if(folderUrl.StartsWith(subFolder.Url))
                    {
                        var resultFolder = FindFolder(subFolder, folderUrl);
                        if (resultFolder != null)
                        {
                            return resultFolder;
                        }
                    }
                }
            }

            return null;
        }
    } 
    #endregion
}
