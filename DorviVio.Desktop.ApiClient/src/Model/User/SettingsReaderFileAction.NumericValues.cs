/*
 * Chooses whether a reader opens a file by Download (0) or Preview (1).
 */
namespace DorviVio.Desktop.ApiClient.Model.User
{
    public enum SettingsReaderFileAction
    {
        Download = 0,
        Preview
    }
}
