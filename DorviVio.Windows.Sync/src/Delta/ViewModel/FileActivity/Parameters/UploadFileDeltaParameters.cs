using System;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Sync.Delta.ViewModel.FileActivity.Parameters
{
    /// <summary>
    /// Parameters for the <see cref="DorviVio.Windows.Sync.Delta.Tasks.UploadStorageFileDeltaTask"/>:
    /// the upload sends the signature or the delta of the file instead of the file.
    /// </summary>
    public class UploadFileDeltaParameters : UploadFileParameters
    {
        /// <summary>
        /// Sends the signature of the local file, so that the server makes the delta of its copy.
        /// </summary>
        public bool IsFileSignature { get; set; }

        /// <summary>
        /// Sends the delta of the local file against the server's signature; the server rebuilds
        /// the file from it.
        /// </summary>
        public bool IsFileDelta { get; set; }

        /// <summary>
        /// Set by the upload: the server operation that the upload started, Guid.Empty if none.
        /// </summary>
        public Guid OperationId { get; set; }
    }
}
