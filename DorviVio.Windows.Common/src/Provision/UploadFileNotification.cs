/*
 * Holds an upload notification's message, footer text, frequency type and list of custom days of
 * the week.
 */
using System;
using System.Collections.Generic;

namespace DorviVio.Windows.Common.Provision
{
    public class UploadFileNotification
    {
        public string Message { get; set; }

        public string FooterText { get;set;}

        public NotificationFrequencyType FrequencyType { get; set; }

        public List<DayOfWeek> CustomDays { get; set; }
    }
}
