using System;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;

namespace DorviVio.Windows.FileActivity.Attributes
{
    //attribute for tasks associated with FileActivityItem
    //allows to override action of task context menu
    public class FileActivityTaskTypeAttribute : Attribute
    {
        public Type TaskType { get; set; }
        /// <summary>
        /// Put on tasks tied to a FileActivityItem so their context menu action can be overridden;
        /// TaskType names the task type.
        /// </summary>
        public FileActivityTaskTypeAttribute(Type taskType)
        {
            this.TaskType = taskType;
        }
    }
}
