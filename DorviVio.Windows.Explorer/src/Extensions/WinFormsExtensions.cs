/*
 * Converts other balloon-icon enums to BalloonIcon by plain numeric cast, so each source member
 * maps to the BalloonIcon member with the same underlying value.
 */
using Hardcodet.Wpf.TaskbarNotification;
using System.Windows.Forms;

namespace DorviVio.Windows.Explorer.Extensions
{
    public static class WinFormsExtensions
    {
        // Notification
        public static BalloonIcon ToBalloonIcon(this ToolTipIcon icon)
        {
            return (BalloonIcon)icon;
        }

        public static BalloonIcon ToBalloonIcon(this GalsaRio.Common.Errors.BalloonIcon icon)
        {
            return (BalloonIcon)icon;
        }
    }
}
