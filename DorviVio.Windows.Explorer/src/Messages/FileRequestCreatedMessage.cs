/*
 * Message carrying the URL of the folder where a file request was created.
 */
namespace DorviVio.Windows.Explorer.Messages
{
    public class FileRequestCreatedMessage
    {
        public string FolderUrl { get; set; }
    }
}
