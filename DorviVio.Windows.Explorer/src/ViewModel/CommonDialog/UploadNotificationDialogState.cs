/*
 * Turns notification text into display strings and caches them for the whole process. The message
 * is HTML-decoded, and the footer is split around anchor markup into a four-slot array. Both
 * results live in static fields, so every dialog instance shows the same parsed text through
 * MessageString and UploadNotificationLink. Each instance holds its own footer, checkbox caption
 * and checkbox value.
 */
using DorviVio.Desktop.UI.Core;
using DorviVio.Windows.Explorer.Interfaces;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Windows;

namespace DorviVio.Windows.Explorer.ViewModel.CommonDialog
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class UploadNotificationDialogState : CommonDialogState
    {
        public UploadNotificationDialogState(IView view, string message, string footer)
            : base(view, sStringAttention, message, MessageBoxButton.OK, MessageBoxImage.Information)
        {
            Footer = footer;
            CheckBoxDescription = sStringDontShowAgain;
        }

        public string Footer { get; set; }
        public string CheckBoxDescription { get; set; }

        public bool IsDontShowAgain { get; set; }

        /// <summary>
        /// The resource is looked up on every access; a missing or non-string resource gives null.
        /// </summary>
        private static string sStringAttention => Application.Current.Resources["StringAttention"] as string;

        private static string sStringDontShowAgain => Application.Current.Resources["StringDontShowAgain"] as string;

        /// <summary>
        /// This reads the shared static result, so it stays empty until
        /// ParseUploadNotificationMessage has run.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification()]
        public string MessageString => MessageParsed;

        [DoNotNotify]
        [IgnoreAutoChangeNotification()]
        public string[] UploadNotificationLink => FooterMsgArr;

        public static string MessageParsed = string.Empty;
        public static string[] FooterMsgArr = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
        private static string[] _link = new string[] { "<a href=\"", "\">", "</a>" };

        private static bool _isMessageConfigured = false;
        private static bool _isMessageFooterConfigured = false;

        public static string ParseUploadNotificationMessage(String message)
        {
            // Only the first call decodes; later calls return that first result and ignore their
            // argument.
            if (!_isMessageConfigured)
            {
                _isMessageConfigured = true;
                MessageParsed = System.Net.WebUtility.HtmlDecode(message);
            }
            return MessageParsed;
        }

        public static string[] ParseUploadNotificationFooter(String footer)
        {
            if (!_isMessageFooterConfigured)
            {
                // Splitting "See <a href=\"u\">here</a> now" on the three anchor pieces gives "See
                // ", "u", "here", " now", which is four entries.
                var footerParsed = footer?.Split(_link, StringSplitOptions.RemoveEmptyEntries);
                if (footerParsed != null)
                {
                    // Four or more pieces fill all four slots in order, and any extra pieces are
                    // dropped.
                    if (footerParsed.Length > FooterMsgArr.Length - 1)
                    {
                        // Handle double link.
                        for (int i = 0; i < FooterMsgArr.Length; i++)
                        {
                            FooterMsgArr[i] = System.Net.WebUtility.HtmlDecode(footerParsed[i].Trim());
                        }
                    }
                    else if (footerParsed.Length > 1)
                    {
                        // Handle single link.
                        FooterMsgArr[0] = System.Net.WebUtility.HtmlDecode(footerParsed[0].Trim());
                        // With two or three pieces, the second piece goes to the last slot, and
                        // slots 1 and 2 keep their current values.
                        FooterMsgArr[3] = System.Net.WebUtility.HtmlDecode(footerParsed[1].Trim());
                    }
                }
                // This flag is set even for a null footer, so the array then stays empty strings
                // for the rest of the process.
                _isMessageFooterConfigured = true;
            }
            return FooterMsgArr;
        }
    }
}
