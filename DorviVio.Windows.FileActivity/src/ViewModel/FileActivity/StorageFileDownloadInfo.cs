/*
 * Adds a version and a storage name to the base download info, both plain settable strings without
 * checks.
 */
namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    public class StorageFileDownloadInfo : FileDownloadInfo
    {
        public string Version { get; set; }

        /// <summary>
        /// Things like: EntireHash|10242048|148844338, 26f1331b808caedc982d9eef648e6e3b|6656|7200, 55b9dd1406e11305409d7efce1b66f00|6656|4027079
        /// </summary>
        public string StorageName { get; set; }
    }
}
