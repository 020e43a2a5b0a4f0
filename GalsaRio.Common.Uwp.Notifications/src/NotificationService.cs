/*
 * Builds and shows Windows toast notifications from a notification model, and turns toast
 * activations back into messenger messages. The constructor subscribes to the toolkit's activation
 * event. If that subscription throws, the service records that notifications are unsupported and
 * logs a warning. ShowNotification builds the content with CreateNotification and shows it. Action
 * buttons carry query-string arguments such as "action=open&id=5". The activation handler parses
 * these back and sends a NotificationActionMessage.
 */
using Autofac;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using GalsaRio.Log;

using CommonModels = GalsaRio.Common.Models;
using GalsaRio.Common.Interfaces;
using GalsaRio.Common.Messages;

namespace GalsaRio.Common.Uwp.Notifications
{
    public class NotificationService : INotificationService
    {
        private IMessenger _messenger;

        public string DefaultNotificationTitle { get; set; }
        /// <summary>
        /// Flag to set if notification can be supported or not.
        /// </summary>
        public bool IsNotificationSupported { get; private set; }

        public NotificationService(IMessenger messenger)
        {
            _messenger = messenger;
            try
            {
                // The subscription doubles as the support probe: if it throws, the flag is set
                // false in the catch.
                ToastNotificationManagerCompat.OnActivated += ToastNotificationManagerCompat_OnActivated;
                IsNotificationSupported = true;
            }
            catch (Exception ex)
            {
                IsNotificationSupported = false;
                Logger.Warn(ex);
            }
        }

        private void ToastNotificationManagerCompat_OnActivated(ToastNotificationActivatedEventArgsCompat e)
        {
            // An activation with an empty argument string sends no message.
            if (e.Argument.Length == 0)
            {
                return;
            }
            NotificationActionMessage notificationActionMessage;
            // Parses the string built by CreateNotification, so "action=open&id=5" yields action
            // "open" and id "5".
            NameValueCollection args = HttpUtility.ParseQueryString(e.Argument);
            string action = args["action"];
            // Arguments without an "action" key are dropped silently.
            if (!string.IsNullOrEmpty(action))
            {
                notificationActionMessage = new NotificationActionMessage()
                {
                    Action = action,
                };
                // Every key, including "action" itself, is copied into Parameters, so
                // "action=open&id=5" gives two entries.
                args.AllKeys.ToList().ForEach(k =>
                {
                    notificationActionMessage.Parameters.Add(k, args[k]);
                });
                // With a null messenger the activation is ignored.
                _messenger?.Send(notificationActionMessage);
            }
        }

        public void ShowNotification(CommonModels.NotificationModel notificationInfo)
        {
            var notification = CreateNotification(notificationInfo);

            notification.Show();
        }

        private ToastContentBuilder CreateNotification(CommonModels.NotificationModel notificationInfo)
        {
            var builder = new ToastContentBuilder();
            // The default title is used only when Title is null; an empty title is kept as is.
            builder.AddText(notificationInfo.Title ?? this.DefaultNotificationTitle)
                .AddText(notificationInfo.Content);

            if (notificationInfo.Type == CommonModels.NotificationType.Alert)
            {
                builder.AddAppLogoOverride(new Uri(Path.Combine(Constants.ProfileImagesPath,"exclamation_red_16.png")));
            }

            if (notificationInfo.SnoozeIntervals != null && notificationInfo.SnoozeIntervals.Count > 0)
            {
                // The first interval is preselected, and each item id is the interval in minutes
                // as a string.
                ToastSelectionBox toastComboBox = new ToastSelectionBox("snoozeInterval")
                {
                    Title = "Snooze for",
                    DefaultSelectionBoxItemId = notificationInfo.SnoozeIntervals[0].ToString()
                };
                foreach (int interval in notificationInfo.SnoozeIntervals)
                {
                    // Intervals are minutes, split into day, hour and minute parts. For example,
                    // 90 gives "1 hour 30 minutes" and 1500 gives "1 day 1 hour"; an interval of 0
                    // gives an empty label.
                    TimeSpan timeSpan = TimeSpan.FromMinutes(interval);
                    string durationText = "";
                    if (timeSpan.Days > 0)
                    {
                        durationText += $"{timeSpan.Days} day" + (timeSpan.Days > 1 ? "s" : "");
                    }
                    if (timeSpan.Hours > 0)
                    {
                        durationText += $" {timeSpan.Hours} hour" + (timeSpan.Hours > 1 ? "s" : "");
                    }
                    if (timeSpan.Minutes > 0)
                    {
                        durationText += $" {timeSpan.Minutes} minute" + (timeSpan.Minutes > 1 ? "s" : "");
                    }

                    // TrimStart removes the leading space left when there is no day part.
                    var selectionBoxItem = new ToastSelectionBoxItem(interval.ToString(),durationText.TrimStart());
                    toastComboBox.Items.Add(selectionBoxItem);
                }

                builder.AddToastInput(toastComboBox);
                // Binding the button to the selection box makes the snooze use the chosen
                // interval.
                builder.AddButton(new ToastButtonSnooze()
                {
                    SelectionBoxId = toastComboBox.Id,
                    ImageUri = Path.Combine(Constants.ProfileImagesPath,"snooze.png")
            });
        }

        if (notificationInfo.Actions != null)
            {
                foreach (var action in notificationInfo.Actions)
                {
                    // The action comes first, then the raw parameters, all joined with "&". Each
                    // parameter should already be in key=value form for ParseQueryString in the
                    // activation handler to split it.
                    List<string> parameters = new List<string>();
                    if (!string.IsNullOrEmpty(action.Action))
                    {
                        parameters.Add("action=" + action.Action);
                    }
                    if(action.Parameters!=null)
                    {
                        parameters.AddRange(action.Parameters);
                    }

                    ToastButton toastButton = new ToastButton(action.Title, string.Join("&", parameters));
                    if (!string.IsNullOrEmpty(action.ImageUri))
                    {
                        toastButton.ImageUri = action.ImageUri;
                    }
                    builder.AddButton(toastButton);
                }
            }
            // The dismiss button is added after all action buttons.
            if (notificationInfo.IsShowDismiss)
            {
                builder.AddButton(new Microsoft.Toolkit.Uwp.Notifications.ToastButtonDismiss()
                {
                    ImageUri = Path.Combine(Constants.ProfileImagesPath, "dismiss.png")
                });
            }
            return builder;
        }

    }
}
