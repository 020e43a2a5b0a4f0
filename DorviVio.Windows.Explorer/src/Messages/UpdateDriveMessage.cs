/*
 * Message carrying the drive root item to update.
 */
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.Messages
{
    public class UpdateDriveMessage
    {
        public RootItem Drive { get; set; }
    }
}
