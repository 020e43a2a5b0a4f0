using System;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters
{
    /// <summary>
    /// Parameters for the <see cref="ZipStorageFilesTask"/>
    /// </summary>
    public class ZipStorageFilesParameters : FileActivityItemParameters
    {
        /// <summary>
        /// The FileActivityOperationTemplate for this ZIP request
        /// </summary>
        public Guid OperationId { get; set; }
    }
}
