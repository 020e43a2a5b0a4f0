/*
 * Wraps a history record for a quick-access list, exposing its name, folder flag, drive, URL,
 * size, tags and modification time as bindable properties. It also sorts each entry into a
 * relative date bucket (today, yesterday, this week, last week, older) against boundaries computed
 * once in the static constructor. The constructor stores the record and starts the icon and
 * file-type lookups without awaiting them, so Icon and FileType are set later, when those tasks
 * finish.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using GalsaRio.Common.Utils;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Common.Wpf.Utils;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.Common.EsHistory;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class HistoryFileInfoEx
    {
        /// <summary>
        /// Runs once per process, so every entry, including ones created after midnight, is
        /// bucketed against the day this type was first used.
        /// </summary>
        static HistoryFileInfoEx()
        {
            // These must be calculated once only for this class instance set
            today = DateTime.Now.Date;
            yesterday = today.AddDays(-1);

            // DayOfWeek counts Sunday as 0, so this gives days since Monday: Wednesday (3) gives
            // (7+2)%7=2 and Sunday gives (7-1)%7=6, making thisWeek that Monday's date.
            int currentDay = ((7 + ((int)today.DayOfWeek - 1)) % 7); // Calc the amount of steps required to obtain monday
            thisWeek = today.AddDays(-1 * currentDay);
            lastWeek = thisWeek.AddDays(-7);
        }

        #region properties`
        private static DateTime today;
        private static DateTime yesterday;
        private static DateTime thisWeek;
        private static DateTime lastWeek;
        public bool IsSelected { get; set; }
        public string Title => HistoryFileInfo?.fileName;
        public bool IsFolder => HistoryFileInfo == null ? false : HistoryFileInfo.isDirectory;
        public string Drive => HistoryFileInfo?.DriveInfo?.Name;
        public string URL => HistoryFileInfo?.fileUrl;
        public DateTime LastAccessedAt => HistoryFileInfo.LastAccessedAt;
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public HistoryGrouping Grouping
        {
            get
            {
                // Checks run newest boundary first and the first match wins; comparisons are
                // strict, so an access exactly at today's midnight counts as Yesterday.
                if (LastAccessedAt > today) return HistoryGrouping.Today;
                if (LastAccessedAt > yesterday) return HistoryGrouping.Yesterday;
                if (LastAccessedAt > thisWeek) return HistoryGrouping.ThisWeek;
                if (LastAccessedAt > lastWeek) return HistoryGrouping.LastWeek;
                return HistoryGrouping.Older;
            }
        }
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string GroupingName => GetEnumDescription(Grouping);
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public DateTime Modified => DateTimeUtil.DateTimeFromUnixTimestamp(DateTimeUtil.DateTimeToUnixTimestamp(HistoryFileInfo.lastModificationTime)).ToLocalTime();
        public string FileType { get; set; }
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public long Size
        {
            get
            {
                return HistoryFileInfo == null ? 0 : HistoryFileInfo.fileSize;
            }
        }
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public virtual string HrSize => FSUtil.FormatSize(long.TryParse(HistoryFileInfo?.fileSize.ToString(), out var fileSize) ? fileSize : 0);
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string Tags => string.Join(",", HistoryFileInfo?.Tags?.OrderBy(t => t.CategoryId)?.Select(t => t.Name) ?? new[] { "" });
        public HistoryFileInfo HistoryFileInfo { get; set; }
        public IconInfo Icon { get; set; }
        #endregion

        public HistoryFileInfoEx(HistoryFileInfo item)
        {
            HistoryFileInfo = item;
            UpdateFileIcon();
            UpdateFileTypeName();
        }

        protected virtual async Task UpdateFileIcon()
        {
            if (this.IsFolder)
            {
                // Folders get a fixed glyph code rather than a lookup by name.
                Icon = new IconInfo() { Code = (char)0xF114 };
            }
            else
            {
                Icon = await FileItem.GetFileIcon(this.Title);
            }
        }

        protected virtual async Task UpdateFileTypeName()
        {
            FileType = await FileItem.GetFileTypeName(Title);
        }

        public static string GetEnumDescription(Enum value)
        {
            // Reads the DescriptionAttribute on the enum member's field, falling back to the
            // member name when none is present.
            var enumDescAttrs = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];

            if (enumDescAttrs != null && enumDescAttrs.Any())
            {
                return enumDescAttrs.First().Description;
            }

            return value.ToString();
        }
    }
}
