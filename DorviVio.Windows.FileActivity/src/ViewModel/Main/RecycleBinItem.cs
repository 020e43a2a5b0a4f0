/*
 * Represents an item in the recycle bin as a view model, adding deletion details to FileItem. It
 * overrides icon and type-name refresh so that folders get a fixed glyph and the label "Folder",
 * while files fall back to the base lookups. Both overrides do nothing while OriginalPath is null
 * or empty.
 */
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Threading.Tasks;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class RecycleBinItem : FileItem
    {
        public RecycleBinItem(string title, bool isFolder) : base(title)
        {
            // Stores the flag in the overriding IsFolder so that both update methods can choose
            // the folder branch.
            IsFolder = isFolder;
        }

        #region Properties

        public int Id { get; set; }

        /// <summary>
        /// 原始路径
        /// </summary>
        public string OriginalPath { get; set; }

        /// <summary>
        /// 上次修改的所有者
        /// </summary>
        public string OwnerFullname { get; set; }

        /// <summary>
        /// 删除时间
        /// </summary>
        public DateTime DeleteTime { get; set; }

        /// <summary>
        /// 文件的扩展名
        /// </summary>
        public string Suffix { get; set; }

        /// <summary>
        /// This is a plain auto-property, so the value set in the constructor is read here rather
        /// than from the base.
        /// </summary>
        public override bool IsFolder { get; set; }

        #endregion Properties

        #region Functions

        /// <summary>
        /// Get file icon
        /// </summary>
        protected async override Task UpdateFileIcon()
        {
            // A null or empty path leaves the current Icon unchanged and skips the base lookup.
            if (string.IsNullOrEmpty(OriginalPath))
            {
                return;
            }
            if (IsFolder)
            {
                // Folders get a fixed glyph code instead of the base icon lookup.
                this.Icon = new IconInfo()
                {
                    Code = '\xf114',
                };
                return;
            }
            await base.UpdateFileIcon();
        }

        /// <summary>
        /// Read file type name
        /// </summary>
        protected async override Task UpdateFileTypeName()
        {
            // As with the icon, an empty path leaves FileType untouched.
            if (string.IsNullOrEmpty(OriginalPath))
            {
                return;
            }
            if (IsFolder)
            {
                this.FileType = "Folder";
                return;
            }
            await base.UpdateFileTypeName();
        }

        #endregion Functions
    }
}
