/*
 * Upload notification frequency: Daily, Weekly, Monthly, Custom fixed as 0 to 3.
 */
namespace DorviVio.Desktop.ApiClient.Model.User
{
    public enum SettingsUploadFileNotificationFrequency
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        Custom = 3,
    }
}
