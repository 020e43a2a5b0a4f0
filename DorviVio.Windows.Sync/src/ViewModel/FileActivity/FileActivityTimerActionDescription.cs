/*
 * Plain data holder pairing a task Type with a description and an IconInfo; the Type and String
 * properties start null.
 */
using DorviVio.Windows.FileActivity.ViewModel;
using System;

namespace DorviVio.Windows.Sync.ViewModel.FileActivity
{
    public class FileActivityTimerActionDescription
    {
        public Type TaskType { get; set; }

        public String Description { get; set; }

        public IconInfo Icon { get; set; }

        public FileActivityTimerActionDescription()
        {

        }
    }
}
