/*
 * Pairs a FileActivityAction with display text that falls back to the action's enum name.
 */
using System;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    public class FileActivityActionDecription
    {
        private string description;

        public FileActivityAction Action { get; set; }

        public string Description
        {
            // Setting null brings back the enum-name fallback.
            get => (description == null ? Action.ToString() : description);
            set => description = value;
        }
    }
}
