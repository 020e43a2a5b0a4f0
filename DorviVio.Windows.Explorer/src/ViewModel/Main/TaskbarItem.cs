using System.Windows.Shell;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.Main {
    /// <summary>
    /// 为窗口任务栏添加进度
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class TaskbarItem {
        /// <summary>
        /// 进度条模式
        /// </summary>
        public TaskbarItemProgressState ProgressState { get; set; }

        /// <summary>
        /// 进度条值
        /// </summary>
        public double ProgressValue { get; set; }

        /// <summary>
        /// 描述,显示在进度条前
        /// </summary>
        public string Description { get; set; }
    }
}
