using System;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Sync.Delta.ViewModel.FileActivity.Parameters
{
    /// <summary>
    /// Parameters for the <see cref="DorviVio.Windows.Sync.Delta.Tasks.DownloadStorageFileDeltaTask"/>:
    /// 007's <see cref="DownloadDeltaSyncFileParameters"/>, whose IsDelta 006 calls IsFileDelta.
    /// </summary>
    public class DownloadFileDeltaParameters : DownloadDeltaSyncFileParameters
    {
        public bool IsFileDelta
        {
            get { return IsDelta; }
            set { IsDelta = value; }
        }

        /// <summary>
        /// The server operation whose result (the delta made against an uploaded signature) is
        /// downloaded; Guid.Empty downloads the file's own signature or delta.
        /// </summary>
        public Guid OperationId { get; set; }
    }
}
