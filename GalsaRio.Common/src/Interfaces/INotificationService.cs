using GalsaRio.Common.Models;

namespace GalsaRio.Common.Interfaces
{
    /// <summary>
    /// Shows system notifications (GalsaRio.Common.Uwp.Notifications implements it).
    /// </summary>
    public interface INotificationService
    {
        bool IsNotificationSupported { get; }

        void ShowNotification(NotificationModel notificationInfo);
    }
}
