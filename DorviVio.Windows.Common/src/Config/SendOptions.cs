namespace DorviVio.Windows.Common.Config
{
    /// <summary>
    /// How the mail add-in sends a message (<see cref="OutlookSettings.SendOptions"/>). Only the
    /// default is known here; the add-in that reads the other choices is not part of this client.
    /// </summary>
    public enum SendOptions
    {
        Default = 0,
    }
}
