using System.ComponentModel;

namespace DorviVio.Windows.Explorer.ViewModel.FileVersions
{
    /// <summary>
    /// Type picks the sort key, and the direction is nullable in the base; this sets a concrete
    /// default.
    /// </summary>
    public class FileVersionsSortMode : Main.SortModeBase
    {
        /// <summary>
        /// Sort by type
        /// </summary>
        public FileVersionsSortModeType Type { get; set; }

        /// <summary>
        /// How to sort
        /// </summary>
        public override ListSortDirection? SortDirection { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public FileVersionsSortMode()
        {
            // New instances default to version ordering, newest first, so a file's history shows
            // its latest version at the top.
            Type = FileVersionsSortModeType.ByVersion;
            SortDirection = ListSortDirection.Descending;
        }
    }
}
