/*
 * Folder refresh message; IsLoadFromBackend is true unless the sender sets it to false.
 */
namespace DorviVio.Windows.Explorer.Messages
{
    public class RefreshCurrentFolderMessage
    {
        public bool IsLoadFromBackend { get; set; } = true;
    }
}
