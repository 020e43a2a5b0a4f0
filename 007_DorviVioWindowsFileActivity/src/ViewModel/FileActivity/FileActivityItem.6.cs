using System;
using System.ComponentModel;
using DorviVio.Windows.Common.Msg;
using DorviVio.Windows.FileActivity.Model;
using DorviVio.Windows.FileActivity.Repository;
using DorviVio.Windows.FileActivity.UndoOperations;
using DorviVio.Windows.FileActivity.View.Common;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.State;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.State.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    public partial class FileActivityItem
    {
    }

    public class FileActivityStatusDescription
    {
        public FileActivityStatus Status { get; set; }
        private string description;
        public string Description
        {
            // When no description has been set, or it has been set back to null, the status enum
            // name is shown instead; an empty string is kept as is.
            get => description ?? Status.ToString();
            set => description = value;
        }
    }

    public class FileActivityStatusData
    {
        public FileActivityStatus Status { get; set; }
        public bool IsCanStartOffline { get; set; }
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
        /// Resume is on by default, so a download must opt out when the server cannot continue a
        /// partial transfer.
        /// </summary>
        public bool IsSupportResume { get; set; } = true;

        public Guid ZipGuid { get; set; }

        /// <summary>
        /// Off by default, so multi-part download is allowed unless a caller asks for a single
        /// part.
        /// </summary>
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
        /// PartsCount and PartSize describe the split used only when this is true.
        /// </summary>
        public bool IsPartialUpload { get; set; }
        public int PartsCount { get; set; }
        public long PartSize { get; set; }
    }
}
