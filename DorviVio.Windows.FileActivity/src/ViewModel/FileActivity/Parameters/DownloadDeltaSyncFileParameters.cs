namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters
{
    /// <summary>
    /// Parameters for the <see cref="DorviVio.Windows.FileActivity.Tasks.DownloadTask"/>
    /// </summary>
    public class DownloadDeltaSyncFileParameters : FileActivityItemParameters
    {
        /// <summary>
        /// Set this to true if to download previous version of the file
        /// </summary>
        public bool IsDelta { get; set; }

        /// <summary>
        /// Set this to true if to download file signature of the current file; requires <see cref="IsDelta"/> to be false
        /// </summary>
        public bool IsFileSignature { get; set; }
    }
}
