/*
 * Persists the list of file-activity items as XML by converting each one to a flat
 * FileActivityEntity and back. Items is a computed view over Entities: setting it converts every
 * item to an entity, and reading it rebuilds a new item list, so edits to the returned list are
 * not stored until the list is assigned back. Each entity records the item's concrete type and
 * task type as assembly-qualified names so the same subclasses can be recreated. Parameters are
 * kept as XML inside a CDATA section.
 */
using System;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Timers;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity
{
    [SerializerSettings("FileActivityStore.xml", BackupCount = 1)]
    public class FileActivityRootEntity
    {
        /// <summary>
        /// With no wrapping element, each entity is written as a repeated Entity element directly
        /// under the root.
        /// </summary>
        [XmlElement("Entity")]
        public List<FileActivityEntity> Entities { get; set; }

        /// <summary>
        /// Ignored by the serializer so that only Entities reaches the file.
        /// </summary>
        [XmlIgnore]
        public List<FileActivityItem> Items
        {
            get => BuildItems();
            set => ParseItems(value);
        }

        private void ParseItems(List<FileActivityItem> items)
        {
            // A null list sets Entities to null rather than to an empty list, and reading Items
            // then returns null too.
            Entities = items?.ConvertAll(i => ParseItem(i));
        }

        private FileActivityEntity ParseItem(FileActivityItem item)
        {
            return new FileActivityEntity
            {
                ItemType = item.GetType().AssemblyQualifiedName,
                Action = item.Action,
                Parameters = item.Parameters,
                StartTime = item.StartTime,
                Status = item.Status,
                FileUrl = item.StorageItem?.FileUrl,
                LocalPath = item.LocalPath,
                IsFolder=item.StorageItem?.IsFolder,
                StorageName = item.StorageItem?.Root?.StorageInfo?.Name,
                TaskType = (item as FileActivitySyncItem)?.TaskType.AssemblyQualifiedName
            };
        }

        #region Items

        private List<FileActivityItem> BuildItems()
        {
            return Entities?.ConvertAll(i => BuildItem(i));
        }

        /// <summary>
        /// Reverses ParseItem. Unlike ToFileActivityItem in FileActivityExtensions, an unresolvable
        /// type name here throws ArgumentException instead of returning null.
        /// </summary>
        private FileActivityItem BuildItem(FileActivityEntity savedItem)
        {
            FileActivityItem item = null;

            // Activator needs a public parameterless constructor on the saved type. If the created
            // object is not a FileActivityItem, the as cast leaves item null and the fallbacks
            // below create one.
            if (!string.IsNullOrEmpty(savedItem.ItemType))
            {
                var type = System.Type.GetType(savedItem.ItemType);
                if (type == null) { throw new ArgumentException("ItemType"); }
                item = Activator.CreateInstance(type) as FileActivityItem;
            }

            // Built before the branch because sync items also derive their ESFile from it.
            StorageItem storageItem = FileActivityExtensions.BuildStorageItem(savedItem.FileUrl, savedItem.IsFolder);

            if (savedItem.TaskType == null)
            {
                if (item == null)
                {
                    item = new FileActivityItem();
                }
                item.Action = savedItem.Action;
            }
            else
            {
                var type = System.Type.GetType(savedItem.TaskType);
                if (type == null) { throw new ArgumentException("TaskType"); }
                if (item == null)
                {
                    item = new FileActivitySyncItem(type);
                }
                // An item created from ItemType may not be a sync item, in which case no ESFile is
                // attached.
                if (item is FileActivitySyncItem asyncItem)
                {
                    asyncItem.ESFile = FileActivityExtensions.BuildESFile(storageItem);
                }
            }

            // These common fields are applied last, so they replace whatever the created instance
            // held.
            item.Parameters = savedItem.Parameters;
            item.StorageItem = storageItem;
            item.LocalPath = savedItem.LocalPath;

            return item;
        }

        #endregion Items
    }

    public class FileActivityEntity
    {
        public string ItemType { get; set; }
        public string FileUrl { get; set; }
        public string LocalPath { get; set; }
        public string StorageName { get; set; }
        public bool? IsFolder { get; set; }
        public FileActivityAction Action { get; set; }
        public FileActivityStatus Status { get; set; }
        public string ParametersType { get; set; }

        /// <summary>
        /// Using xml since a generic solution for a "serializable complex object" is needed and an easier and stronger solution for it is XML and not binary
        /// </summary>
        public System.Xml.XmlCDataSection ParametersSerialized { get; set; }

        /// <summary>
        /// Computed from ParametersType and ParametersSerialized and excluded from the XML. Each
        /// read deserializes again, and the result is null if either part is missing.
        /// </summary>
        [XmlIgnore]
        public FileActivityItemParameters Parameters
        {
            get => ParametersType == null || ParametersSerialized == null ? null :
                    XmlUtil.DeserializeFromXml(System.Type.GetType(ParametersType),
                    ParametersSerialized.Value) as FileActivityItemParameters;
            set
            {
                ParametersType = value?.GetType().AssemblyQualifiedName;
                // The parameter XML is wrapped in CDATA so it is stored as text inside the outer
                // document rather than parsed as nested elements.
                ParametersSerialized = value != null ?
                    new XmlDocument().CreateCDataSection(XmlUtil.SerializeToXml(value)) : null;
            }
        }

        public DateTime? StartTime { get; set; }

        public string TaskType { get; set; }
    }
}
