namespace DorviVio.Windows.FileActivity.Messages
{
    /// <summary>
    /// Request and reply in one object: the sender fills LocalPath and IsThisFileOnly, and the
    /// receiver fills OverlayStatus or ErrorMessage.
    /// </summary>
    public class GetOverlayStatusMessage
    {
        /// <summary>
        /// Overlay for file or folder status
        /// </summary>
        public OverlayStatus OverlayStatus { get; set; }
        /// <summary>
        /// file or folder local path
        /// </summary>
        public string LocalPath { get; set; }
        /// <summary>
        /// Get only overlay for file itself or folder and file all descendants 
        /// </summary>
        public bool IsThisFileOnly { get; set; }
        /// <summary>
        /// Possible ErrorMessage if request errored
        /// </summary>
        public string ErrorMessage { get; set; }

        public GetOverlayStatusMessage(string localPath, bool isThisFileOnly)
        {
            LocalPath = localPath;
            IsThisFileOnly = isThisFileOnly;
        }        
    }
}
