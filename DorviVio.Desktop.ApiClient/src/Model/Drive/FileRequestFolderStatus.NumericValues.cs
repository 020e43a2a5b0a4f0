/*
 * Marks a file request folder as Active (0) or Purging (1).
 */
namespace DorviVio.Desktop.ApiClient.Model.Drive
{
    public enum FileRequestFolderStatus
    {
        Active,
        Purging
    }
}
