/*
 * Adds check-in settings to the upload parameters for a file save.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters
{
    public class SaveFileParameters : UploadFileParameters
    {
        /// <summary>
        /// Stays null unless a caller assigns it.
        /// </summary>
        public CheckInParameters CheckInParameters { get; set; }
    }
}
