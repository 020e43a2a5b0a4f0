/*
 * Defines the private state that FileActivityItem keeps, alongside small data classes that carry
 * an activity's status, a task type's display description and icon, and the parameters of a single
 * file download or upload. Apart from the status description fallback, these data classes only
 * store properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    public partial class FileActivityItem
    {
        /// <summary>
        /// The child items AddChildItem hooks up; ChildItems wraps this list read-only.
        /// </summary>
        private List<FileActivityItem> _childItems = new List<FileActivityItem>();

        // Read and written by the accessor helpers of FileActivityItem.Accessors.cs.
        private string DisplayName;
        private string Description;
        private FileActivityItemParameters ItemParameters;
        private DateTime? StartedAt2;
        private DateTime? CompletedAt;
        private CustomActionItem customActionItem;
    }

    public class FileActivityStatusDescription
    {
        public FileActivityStatus Status { get; set; }
        private string description;
        public string Description
        {
            // When no description has been set, or it was set to null, the getter falls back to
            // the enum name of Status, so a status without custom text still shows something.
            get => description ?? Status.ToString();
            set => description = value;
        }
    }

    public class FileActivityStatusData
    {
        public FileActivityStatus Status { get; set; }
        public bool IsCanStartOffline { get; set; }
        public int FailedAttempts { get; set; }
    }

    public class FileActivityTaskDescription
    {
        public Type TaskType { get; set; }
        public string Description { get; set; }
        public IconInfo Icon { get; set; }
    }

    public class FileDownloadInfo
    {
        public string ServerPath { get; set; }
        public string LocalPath { get; set; }
        public bool IsDorviVioPath { get; set; }
        public long Size { get; set; }
        public DateTime LastModified { get; set; }
        /// <summary>
        /// Resume defaults to on and stays on unless a caller sets it to false.
        /// </summary>
        public bool IsSupportResume { get; set; } = true;

        public Guid ZipGuid { get; set; }

        public bool IsForceSinglePart { get; set; } = false;
    }

    public class FileUploadInfo
    {
        public string ServerPath { get; set; }
        public string ParentServerPath { get; set; }
        public string LocalPath { get; set; }
        public Common.Soap.StorageInfo StorageInfo { get; set; }
        public Common.Config.StorageProperties StorageProperties { get; set; }

        /// <summary>
        /// Together with PartsCount and PartSize, describes how an upload is split into parts.
        /// </summary>
        public bool IsPartialUpload { get; set; }
        public int PartsCount { get; set; }
        public long PartSize { get; set; }
    }
}
