/*
 * Wraps a workflow item and its storage item as one selectable row, showing storage details such
 * as title, drive, location and modified date, plus the workflow type and an icon. The constructor
 * stores both objects, stamps the workflow id onto the storage item, then starts loading the icon.
 * Read-only properties use null-conditional access, so they yield null or false if either backing
 * object is later cleared.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class WorkflowItemEx : IFolderColumnComparer
    {
        private WorkflowItemInfo _workflowItem;
        private StorageItem _storageItem;
        private IconInfo _icon;

        public bool IsSelected { get; set; }

        public string Title => _storageItem?.Title;

        /// <summary>
        /// Compares against true so that a missing workflow item counts as a file, not a folder.
        /// </summary>
        public bool IsFolder => _workflowItem?.isDirectory == true;

        public string Drive => _storageItem?.Drive;
        
        public string Location => _storageItem?.Location;

        public DateTime? Modified => _storageItem?.Modified;

        public string WorkflowType => _workflowItem?.Type.ToString();

        public WorkflowItemInfo WorkflowItem { get => _workflowItem; set => _workflowItem = value; }

        public StorageItem StorageItem { get => _storageItem; set => _storageItem = value; }
        
        public IconInfo Icon { get => _icon; set => _icon = value; }


        /// <summary>
        /// Folders get a fixed glyph code; files get an icon looked up by their Title.
        /// </summary>
        protected virtual async Task UpdateFileIcon()
        {
            if (IsFolder)
            {
                Icon = new IconInfo
                {
                    Code = (char)0xf114
                };
            }
            else
            {
                Icon = await FileItem.GetFileIcon(Title);
            }
        }

        /// <summary>
        /// Returns the enum member's Description attribute text if present, otherwise the member
        /// name.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            var descriptionAttr = value.GetType()
                .GetField(value.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false) as System.ComponentModel.DescriptionAttribute[];
            if (descriptionAttr != null && descriptionAttr.Any())
            {
                return descriptionAttr.First().Description;
            }
            return value.ToString();
        }


        public WorkflowItemEx(WorkflowItemInfo item, StorageItem storageItem)
        {
            WorkflowItem = item;
            StorageItem = storageItem;
            // Mutates the caller's storage item so it carries this workflow's id.
            StorageItem.WorkflowReferenceId = item.WorkflowId;
            // Not awaited, so a file's Icon may be set only after construction returns.
            UpdateFileIcon();
        }
    }
}
