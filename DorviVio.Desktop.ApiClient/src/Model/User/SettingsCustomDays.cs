/*
 * Weekdays from Sunday 0 to Saturday 6, the same numbering as System.DayOfWeek.
 */
namespace DorviVio.Desktop.ApiClient.Model.User
{
    public enum SettingsCustomDays
    {
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday
    }
}
