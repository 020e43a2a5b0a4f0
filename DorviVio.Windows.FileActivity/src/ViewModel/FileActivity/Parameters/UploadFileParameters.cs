using System.Collections.Generic;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters
{
    /// <summary>
    /// Parameters for the <see cref="DorviVio.Windows.FileActivity.Tasks.UploadTask"/>
    /// </summary>
    public class UploadFileParameters : FileActivityItemParameters
    {
        /// <summary>
        /// Hint to the UploadTask that the files should be deleted after they are uploaded
        /// </summary>
        public bool IsDeleteFilesAfterUpload { get; set; }

        /// <summary>
        /// Hint to the UploadTask that it should treat the same file contents error as a 
        /// proper successful upload. You might want to do this if performing a new version
        /// document where only the properties have changed, not the file itself
        /// </summary>
        public bool IsIgnoreSameFileContentError { get; set; }

        /// <summary>
        /// Hint to the UploadTask that it should pause to prompt the user for overwrite
        /// confirmation if the file already exists. Only applies for local files where
        /// the IS_IGNORE_OVERWRITE_CONFIRMATION flag is NOT set in 
        /// <see cref="DorviVio.Windows.Common.Config.FileActivityProfile.Flags"/>
        /// </summary>
        /// <remarks>
        /// The Is overwrite flag may have been set in 
        /// <see cref="DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem.UploadFileInfo"/>
        /// </remarks>
        public bool IsOverwriteConfirmationRequired { get; set; }

        /// <summary>
        /// Null and empty are both possible; this type does not tell them apart.
        /// </summary>
        public List<int> DocTagsId { get; set; }

        public List<int> ClearCategoriesId { get; set; }
    }

}
