/*
 * Carries the new enabled state of the feature when its settings change.
 */
namespace DorviVio.Windows.ThirdSight.Messages
{
    public class ThirdSightSettingsChangeMessage
    {
        public bool IsEnabled { get; }

        public ThirdSightSettingsChangeMessage(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }
    }
}
