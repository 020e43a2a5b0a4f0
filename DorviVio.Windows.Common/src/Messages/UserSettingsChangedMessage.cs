/*
 * Message holding a UserSettings reference, fixed at construction through a private setter.
 */
namespace DorviVio.Windows.Common.Messages
{
    public class UserSettingsChangedMessage
    {
        public UserSettingsChangedMessage(Config.UserSettings userSettings)
        {
            UserSettings = userSettings;
        }

        public Config.UserSettings UserSettings { get; private set; }
    }
}
