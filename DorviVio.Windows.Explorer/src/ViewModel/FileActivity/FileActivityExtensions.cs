/*
 * Converts file-activity view-model items to and from FileSyncRecord, a flat record, and renders
 * records as CSV rows. Conversion out copies each field, storing enum values as names and the
 * parameter and task types as assembly-qualified names, with parameters serialized to XML.
 * Conversion back resolves those names and rebuilds the matching item subclass. Storage items are
 * rebuilt from paths through the configured site settings, with a root and parent folder attached,
 * and sync items also get an ESFiles built from that storage item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Timers;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using PostSharp.Aspects;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity
{
    public static class FileActivityExtensions
    {

        #region Sources
        /// <summary>
        /// Looked up in the application resources on every access. The as cast yields null when the
        /// key is missing or not a string, which then shows as an empty quoted field in CSV output.
        /// </summary>
        private static string sSourceUser => Application.Current.Resources["StringSourceUser"] as string;
        private static string sSourceSync => Application.Current.Resources["StringSourceSync"] as string;
        private static string sSourceFSW => Application.Current.Resources["StringSourceFSW"] as string;
        #endregion Sources

        #region Conversions

        /// <summary>
        /// The field mapping must stay identical to UpdateFileSyncRecord. ToFileActivityItem relies
        /// on TaskType being an assembly-qualified name (null for non-sync items) and on IsFSW to
        /// pick the subclass it recreates.
        /// </summary>
        public static FileSyncRecord ToFileSyncRecord(this FileActivityItem item)
        {
            return new FileSyncRecord
            {
                Title = item.StorageItem.Title,
                FullPath = item.StorageItem.FullPath,
                LocalPath = item.LocalPath,
                IsFolder = item.StorageItem?.IsFolder,
                Action = item.Action.ToString(),
                ActionDescription = item.ActionDescription,
                Status = item.Status.ToString(),
                ParametersType = item.Parameters?.GetType().AssemblyQualifiedName,
                ParametersSerialized = item.Parameters != null ? XmlUtil.SerializeToXml(item.Parameters) : null,
                StartTime = item.StartTime,
                EndTime = item.EndTime,
                TaskType = (item as FileActivitySyncItem)?.TaskType.AssemblyQualifiedName,
                ErrorMessage = item.ErrorMessage,
                IsSync = item.IsSyncAction,
                IsFSW = item is FileActivityFSWSyncItem,
                IsCancellable = item.IsCancellable
            };
        }

        /// <summary>
        /// Overwrites every field of an existing record in place and returns the same instance, so
        /// a stored record can be refreshed without creating a new one. The mapping matches
        /// ToFileSyncRecord.
        /// </summary>
        public static FileSyncRecord UpdateFileSyncRecord(this FileSyncRecord file, FileActivityItem item)
        {
            file.Title = item.StorageItem.Title;
            file.FullPath = item.StorageItem.FullPath;
            file.LocalPath = item.LocalPath;
            file.IsFolder = item.StorageItem?.IsFolder;
            file.Action = item.Action.ToString();
            file.ActionDescription = item.ActionDescription;
            file.Status = item.Status.ToString();
            file.ParametersType = item.Parameters?.GetType().AssemblyQualifiedName;
            file.ParametersSerialized = item.Parameters != null ? XmlUtil.SerializeToXml(item.Parameters) : null;
            file.StartTime = item.StartTime;
            file.EndTime = item.EndTime;
            file.TaskType = (item as FileActivitySyncItem)?.TaskType.AssemblyQualifiedName;
            file.ErrorMessage = item.ErrorMessage;
            file.IsSync = item.IsSyncAction;
            file.IsFSW = item is FileActivityFSWSyncItem;
            file.IsCancellable = item.IsCancellable;
            return file;
        }

        public static string ToCsvString(this FileSyncRecord file, string delimiter = ",")
        {
            string joinBy = delimiter;
            // The column order is title, path, status, description, source, start, end, duration,
            // error.
            IEnumerable<string> values = new[] {
                file.Title,
                file.FullPath,
                file.Status,
                file.ActionDescription,
                file.IsSync ? sSourceSync :
                    file.IsFSW ? sSourceFSW:
                    sSourceUser,
                file.StartTime?.ToString(@"g"),
                file.EndTime?.ToString(@"g"),
                file.EndTime != null && file.StartTime != null ?
                    (file.EndTime.Value - file.StartTime.Value).ToString()
                    :"",
                file.ErrorMessage
            };

            // Each value is wrapped in double quotes and a null becomes empty, e.g.
            // "a.txt","x/a.txt",…; the contents are not otherwise altered.
            return string.Join(joinBy, values.Select(value => "\"" + value + "\""));
        }

        public static FileActivityItem ToFileActivityItem(this FileSyncRecord file)
        {
            FileActivityItem item = null;

            // No task type means a plain item. Enum.Parse turns the stored name back into the
            // action and throws if the name is not a member.
            if (file.TaskType == null)
            {
                item = new FileActivityItem
                {
                    Action = (FileActivityAction)Enum.Parse(typeof(FileActivityAction), file.Action),
                    StorageItem = BuildStorageItemFromFullPath(file.FullPath, file.IsFolder),
                    Parameters = BuildParameters(file)
                };
            }
            else
            {
                // When the stored type name cannot be resolved, the method returns null instead of
                // throwing, so callers must handle a null item.
                Type taskType = Type.GetType(file.TaskType);
                if (taskType == null) return item;

                var storageItem = BuildStorageItemFromFullPath(file.FullPath, file.IsFolder);

                // FSW items take the storage item through their constructor, while ordinary sync
                // items get it through the property.
                if (file.IsFSW)
                {
                    item = new FileActivityFSWSyncItem(taskType, storageItem)
                    {
                        ESFile = BuildESFile(storageItem),
                        Parameters = BuildParameters(file)
                    };
                }
                else
                {
                    item = new FileActivitySyncItem(taskType)
                    {
                        StorageItem = storageItem,
                        ESFile = BuildESFile(storageItem),
                        Parameters = BuildParameters(file)
                    };
                }
            }

            // This is reached only with a non-null item: each branch assigns one, and the
            // unresolved-type case has already returned.
            item.LocalPath = file.LocalPath;

            return item;
        }

        public static FileActivityItemParameters BuildParameters(this FileSyncRecord file)
        {
            // A null type means the item had no parameters. Otherwise the XML is deserialized into
            // the named type, and the as cast yields null if the result is not a
            // FileActivityItemParameters.
            if (file.ParametersType == null) return null;
            return (XmlUtil.DeserializeFromXml(Type.GetType(file.ParametersType), file.ParametersSerialized) as FileActivityItemParameters);
        }

        public static StorageItem BuildStorageItemFromFullPath(string fullPath, bool? isFolder)
        {
            // Turns forward slashes into backslashes, e.g. "Site/Docs/a.txt" becomes
            // "Site\Docs\a.txt". It then looks up the site that owns that relative path and asks
            // it for the server path.
            string fileUrl = string.Join(@"\", fullPath.Split('/'));
            return BuildStorageItem(SettingsBase<Common.Config.Configuration>.Instance.GetSiteByRelativePath(fileUrl).GetServerPath(fileUrl), isFolder);
        }

        public static StorageItem BuildStorageItem(string fileUrl, bool? isFolder)
        {
            // A null or empty URL yields null without touching the settings.
            StorageItem storageItem = null;
            if (!string.IsNullOrEmpty(fileUrl))
            {
                var storageSettings = SettingsBase<Common.Config.Configuration>.Instance.GetSiteByUrl(fileUrl);

                // Keeps only the text after the last separator. With separator "/" and a URL
                // ending in "/Docs/a.txt", relativePath is "a.txt".
                string relativePath = fileUrl.Substring(fileUrl.LastIndexOf(storageSettings.PathSeparator) + storageSettings.PathSeparator.Length);//Remove the root properly with pathSeparator count
                storageItem = isFolder == true ? new FolderItem(relativePath)
                {
                    FileUrl = fileUrl
                } : new StorageItem(relativePath)
                {
                    FileUrl = fileUrl
                };

                // When no parent is set, a root is built from the site settings. A URL equal to
                // the root's own URL returns the root itself; otherwise the parent folder is
                // located under that root.
                if(storageItem.Parent==null)
                {
                    var rootItem = new RootItem(storageSettings);

                    if(fileUrl.Equals(rootItem.FileUrl))
                    {
                        storageItem = rootItem;
                    }
                    else
                    {
                        storageItem.Parent = FolderItem.FindParentFolder(storageItem, rootItem, true, false);
                    }
                }
            }
            return storageItem;
        }

        /// <summary>
        /// Maps a storage item to the ESFiles form used by sync items. Modified is converted to UTC
        /// and then to a Unix timestamp for ServerLMT, and a null storage item gives null.
        /// </summary>
        public static ESFiles BuildESFile(StorageItem storageItem)
        {
            ESFiles esFile = null;

            if (storageItem != null)
            {
                esFile = new Files()
                {
                    FileName = storageItem.Title,
                    FileURL = storageItem.FileUrl,
                    IsFolder = storageItem.IsFolder,
                    Name = storageItem.RelativePath,
                    ServerLMT = DateTimeUtil.DateTimeToUnixTimestamp(storageItem.Modified.ToUniversalTime()),
                    ServerSize = storageItem.Size
                };
            }
            return esFile;
        }
        #endregion Conversions
    }
}
