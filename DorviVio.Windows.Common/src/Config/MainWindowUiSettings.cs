// ReSharper disable once CheckNamespace
namespace DorviVio.Windows.Common.Config
{
    /// <summary>
    /// Groups six sets of per-view column and sort settings, one FilesUiSettings for each view.
    /// </summary>
    public class MainWindowUiSettings
    {
        public FilesUiSettings Files { get; set; }
        public FilesUiSettings Shared { get; set; }
        public FilesUiSettings RecycleBin { get; set; }
        public FilesUiSettings Favourites { get; set; }
        public FilesUiSettings History { get; set; }
        public FilesUiSettings Watches { get; set; }

        /// <summary>
        /// Creates all six views up front, so a fresh instance never has a null view. Each view's
        /// Columns and Sorting still start null.
        /// </summary>
        public MainWindowUiSettings()
        {
            this.Files = new FilesUiSettings();
            this.Shared = new FilesUiSettings();
            this.RecycleBin = new FilesUiSettings();
            this.Favourites = new FilesUiSettings();
            this.History = new FilesUiSettings();
            this.Watches = new FilesUiSettings();
        }
    }
}
