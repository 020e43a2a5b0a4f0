using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using System;

namespace DorviVio.Windows.Sync.ViewModel.FileActivity.Parameters
{
    /// <summary>
    /// Both identifiers are nullable, so either or neither one may be set to pick a shared drive.
    /// </summary>
    public class RefreshSharedStoragesItemParameters : FileActivityItemParameters
    {
        /// <summary>
        /// Gets or sets the shared drive identifier.
        /// </summary>
        /// <value>
        /// The shared drive identifier.
        /// </value>
        public int? SharedDriveId { get; set; }

        /// <summary>
        /// Gets or sets the shared drive unique identifier.
        /// </summary>
        /// <value>
        /// The shared drive unique identifier.
        /// </value>
        public Guid? SharedDriveGuid { get; set; }
    }
}
