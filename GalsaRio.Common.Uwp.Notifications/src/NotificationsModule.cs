/*
 * Registers NotificationService with Autofac as a single shared INotificationService, so one
 * instance holds the toast activation subscription.
 */
using Autofac;
using GalsaRio.Common.Interfaces;

namespace GalsaRio.Common.Uwp.Notifications
{
    /// <summary>
    /// Module to register notification implementations.
    /// </summary>
    public class NotificationsModule : Module
    {
        protected override void Load(Autofac.ContainerBuilder builder)
        {
            builder.RegisterType<NotificationService>().As<INotificationService>().SingleInstance();

        }
    }
}
