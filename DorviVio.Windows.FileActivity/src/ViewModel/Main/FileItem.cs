/*
 * Models a file entry for the view layer whose icon and type name are recomputed whenever its
 * title changes. Setting Title starts two background lookups. The icon is chosen from an
 * application resource table by the title's extension, and the type name is asked of the Windows
 * shell. Both results are stored in the inherited Icon and FileType properties when their tasks
 * finish.
 */
#region Usings

using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Xaml;
using DorviVio.Windows.Common.EsStorage;
using GalsaRio.Common;
using PostSharp.Patterns.Model;
using PropertyChanged;

#endregion

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class FileItem : StorageItem
    {
        /// <summary>
        /// Read from application resources on every access, so it needs a running Application that
        /// holds a FileTypeIconInfo array under this key.
        /// </summary>
        static FileTypeIconInfo[] sFileTypeIcons
        {
            get { return Application.Current.Resources["FileTypeIcons"] as FileTypeIconInfo[]; }
        }

        public FileItem(string title) : base(title)
        {
        }

        #region Public Data Members

        public override string Title
        {
            get { return base.Title; }
            // Both updates are started without being awaited, so Icon and FileType change some
            // time after the setter returns.
            set
            {
                base.Title = value;
                UpdateFileIcon();
                UpdateFileTypeName();
            }
        }

        public ViewSupportStatus ViewSupportStatus { get; set; }

        public new string Tags { get; set; }

        public bool IsEditOnlineSuported { get; set; }

        #endregion

        #region Public

        /// <summary>
        /// Keeps the dot and original case, so "Report.PDF" gives ".PDF". This differs from the
        /// lowercase, dot-less key that GetFileIcon matches on.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public override string Extension { get { return Path.GetExtension(Title ?? string.Empty); } }

        #endregion

        #region Protected

        protected virtual async Task UpdateFileIcon()
        {
            Icon = await GetFileIcon(Title);
        }

        protected virtual async Task UpdateFileTypeName()
        {
            FileType = await GetFileTypeName(Title);
        }

        #endregion

        #region Services

        public static async Task<IconInfo> GetFileIcon(string title)
        {
            return await Task<IconInfo>.Run(() =>
            {
                FileTypeIconInfo[] typeIcons = sFileTypeIcons;
                // The first entry with no extensions is the fallback icon; this is null if the
                // table has no such entry.
                IconInfo defaultIcon = typeIcons.FirstOrDefault(i => i.Extensions == null || i.Extensions.Length == 0)?.Icon;
                // "Report.PDF" becomes ".pdf" here and "pdf" after the substring, while a name
                // with no extension stays empty and returns the fallback.
                string extension = title != null ? Path.GetExtension(title).ToLower() : string.Empty;
                if (extension.Length > 0)
                {
                    extension = extension.Substring(1);
                }

                if (string.IsNullOrEmpty(extension))
                {
                    return defaultIcon;
                }
                foreach (FileTypeIconInfo info in typeIcons)
                {
                    // Contains is case-sensitive, so only lowercase, dot-less entries can match,
                    // and the first matching entry wins.
                    if (info.Extensions != null && info.Extensions.ToList().Contains(extension))
                    {
                        defaultIcon = info.Icon;
                        break;
                    }
                }

                return defaultIcon;
            });

        }

        public static async Task<string> GetFileTypeName(string title)
        {
            return await Task<string>.Run(() =>
            {
                WinApiProvider.SHFILEINFO shinfo = new WinApiProvider.SHFILEINFO();
                const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
                const uint SHGFI_TYPENAME = 0x000000400;
                // With SHGFI_USEFILEATTRIBUTES the shell answers from the name and the given
                // attributes, so no file has to exist at that path.
                WinApiProvider.SHGetFileInfo(title, 0x80, ref shinfo, (uint)Marshal.SizeOf(shinfo), SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME);
                // Falls back to an empty string if the shell filled in no type name.
                return shinfo.szTypeName ?? "";
            });
        }


        #endregion
    }
}
