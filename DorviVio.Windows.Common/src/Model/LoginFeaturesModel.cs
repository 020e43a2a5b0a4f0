/*
 * Immutable set of server feature flags held in get-only properties that are assigned once in the
 * constructor. Every flag is a plain bool except IsSupportFRonCommonDrives, which is nullable and
 * can therefore be null as well as true or false.
 */
namespace DorviVio.Windows.Common.Model
{
    public class LoginFeaturesModel
    {
        public bool IsSupportUniversalSearch { get; }
        public bool IsSupportFavourites { get; }
        public bool IsSupportWebEdit { get; }
        public bool IsSupportTrackChanges { get; }
        public bool IsSupportWorkflows { get; }
        public bool? IsSupportFRonCommonDrives { get; }
        public bool IsSupportMergeFolders { get; }
        public bool IsSupportCopyFromShared { get; }
        public bool IsSupportEditShareNumberOfDownloads { get; }
        public bool IsSupportBackups { get; }
        public bool IsSupportCheckedOutQuickAccess { get; }
        public bool IsSupportFolderSize { get; }

        /// <summary>
        /// Parameter order differs from property order: isSupportWebEdit comes last although
        /// IsSupportWebEdit is the third property. With eleven bool parameters and one bool?,
        /// swapped arguments still compile, so named arguments are the clearest way to call this.
        /// </summary>
        public LoginFeaturesModel(bool isSupportUniversalSearch,
            bool isSupportFavourites,
            bool isSupportTrackChanges,
            bool isSupportWorkflows,
            bool? isSupportFRonCommonDrives,
            bool isSupportMergeFolders,
            bool isSupportCopyFromShared,
            bool isSupportEditShareNumberOfDownloads,
            bool isSupportBackups,
            bool isSupportCheckedOutQuickAccess,
            bool isSupportFolderSize,
            bool isSupportWebEdit)
        {
            IsSupportUniversalSearch = isSupportUniversalSearch;
            IsSupportFavourites = isSupportFavourites;
            IsSupportWebEdit = isSupportWebEdit;
            IsSupportTrackChanges = isSupportTrackChanges;
            IsSupportWorkflows = isSupportWorkflows;
            IsSupportFRonCommonDrives = isSupportFRonCommonDrives;
            IsSupportMergeFolders = isSupportMergeFolders;
            IsSupportCopyFromShared = isSupportCopyFromShared;
            IsSupportEditShareNumberOfDownloads = isSupportEditShareNumberOfDownloads;
            IsSupportBackups = isSupportBackups;
            IsSupportCheckedOutQuickAccess = isSupportCheckedOutQuickAccess;
            IsSupportFolderSize = isSupportFolderSize;
        }
    }
}
