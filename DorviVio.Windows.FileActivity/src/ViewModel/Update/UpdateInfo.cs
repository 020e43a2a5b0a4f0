/*
 * Describes an available update (version, download address and release notes) and keeps its
 * IsDownloading flag in step with the file activity item that downloads it. Assigning UpdateTask
 * moves a PropertyChanged subscription from the previous item to the new one. After that, each
 * Status change on the item recomputes IsDownloading.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.ComponentModel;

namespace DorviVio.Windows.FileActivity.ViewModel.Update
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class UpdateInfo : INotifyPropertyChanged
    {
        #region 字段

        /// <summary>
        /// Backing field for UpdateTask, so the setter can still reach the previous item when
        /// unsubscribing.
        /// </summary>
        private FileActivityItem _updateTask;

        #endregion

        #region 属性

        /// <summary>
        /// 版本号
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// 更新地址
        /// </summary>
        public string UpdateUrl { get; set; }

        /// <summary>
        /// 更新说明
        /// </summary>
        public string ReleaseNotes { get; set; }

        /// <summary>
        /// 是否正在下载
        /// </summary>
        public bool IsDownloading { get; set; }


        /// <summary>
        /// 更新任务
        /// </summary>
        public FileActivityItem UpdateTask 
        { 
            get { return _updateTask; }
            // Unsubscribing from the old item before switching stops a replaced task from still
            // changing IsDownloading.
            set
            {
                //重新管理
                if (this._updateTask != null && this._updateTask != value)
                {
                    (this._updateTask as INotifyPropertyChanged).PropertyChanged -= FileActivityItem_PropertyChanged;
                }
                _updateTask = value;
                if (this._updateTask != null)
                {
                    (this._updateTask as INotifyPropertyChanged).PropertyChanged += FileActivityItem_PropertyChanged;
                }
            }
        }

        #endregion

        private void FileActivityItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes are ignored. An item that is in progress or retrying yields
            // true, and any other status yields false.
            if ("Status".Equals(e.PropertyName))
            {
                FileActivityItem item = sender as FileActivityItem;
                IsDownloading = item.IsProgress || item.IsRetrying;
            }
        }

        public override string ToString()
        {
            // string.Format renders a null Version or UpdateTask as an empty string.
            return string.Format("Version - {0}, Url - {1}, Task - {2}", Version, UpdateUrl, UpdateTask);
        }
    }
}
