/*
 * Carries out the repairs that the opened-file check asks for: dropping a file's record from the
 * downloads database, finishing the open task tied to a file URL, or queuing a fresh Open activity
 * for the file. Each public method then looks the URL up again and logs an error if the record
 * still exists. For a reopen, ReopenFileInternal rebuilds a chain of folder and file items from
 * the record's URL and storage settings.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Interfaces.Tasks.FileOpen;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using System.IO;
using System.Linq;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class WatchDogFileHandler
    {
        private string esFolder;
        private IFileActivityHandler fileActivityHandler;
        private IDbContextHelper dbContextHelper;

        /// <summary>
        /// Evaluated on each use, so every reference calls DownloadsDb() again.
        /// </summary>
        private DownloadsDbContext dFiles => dbContextHelper.DownloadsDb();

        public WatchDogFileHandler(IDbContextHelper dbContextHelper, CommonService commonService, IFileActivityHandler fileActivityHandler)
        {
            this.esFolder = commonService.RootPath;
            this.fileActivityHandler = fileActivityHandler;
            this.dbContextHelper = dbContextHelper;
        }

        public void RemoveFile(OpenedFile file)
        {
            dFiles.RemoveOpenedFile(file.FileUrl);

            if (dFiles.ExistsOpenedFile(file.FileUrl))
            {
                Logger.Error("RemoveOpenedFile can't remove file: '{0}'", file);
            }
        }

        public void CloseActivity(OpenedFile file, System.Collections.Generic.IReadOnlyCollection<IFileOpenTask> activities)
        {
            // Matches by exact FileUrl. If no task matches, nothing is finished, and the check
            // below logs an error if the record remains.
            var task = activities.FirstOrDefault(x => x.OpenedFileInfo.FileUrl.Equals(file.FileUrl));
            if (task != null)
            {
                task.FinishTask();
            }

            if (dFiles.ExistsOpenedFile(file.FileUrl))
            {
                Logger.Error("FinishTask can't remove file: '{0}'", file);
            }
        }

        public void ReopenFile(OpenedFile file)
        {
            ReopenFileInternal(file);

            if (dFiles.ExistsOpenedFile(file.FileUrl))
            {
                Logger.Error("ReopenFile can't remove file: '{0}'", file);
            }
        }

        private void ReopenFileInternal(OpenedFile openedFile)
        {
            Logger.Info(" -- OpenedFile: {0}", openedFile.FileUrl);

            // The storage must match the record's StorageId, and its URL must be a prefix of the
            // file URL. With no match nothing is queued, and ReopenFile's check then finds the
            // record still present.
            StorageSettings storageSettings = SettingsBase<Configuration>.Instance.Storages.Find(d => openedFile.StorageId == d.Id && openedFile.FileUrl.StartsWith(d.Url));
            if (storageSettings != null)
            {
                // Every character of PathSeparator acts as a delimiter. For example, storage URL
                // S/ and file URL S/a/b.txt give [a, b.txt], so one folder a is created and b.txt
                // becomes the file name.
                string[] folders = openedFile.FileUrl.Substring(storageSettings.Url.Length).Split(storageSettings.PathSeparator.ToArray());
                if (folders.Length == 0)
                    return;

                string fileName = folders[folders.Length - 1];

                RootItem root = new RootItem(storageSettings);
                FolderItem parentFolder = root;
                for (int i = 0; i < folders.Length - 1; i++)
                {
                    string folderName = folders[i];
                    FolderItem newFolder = new FolderItem(folderName);
                    parentFolder.Folders.Add(newFolder);
                    newFolder.Parent = parentFolder;
                    // Each folder URL extends its parent's, starting from the root item's URL, so
                    // the chain mirrors the file's path segment by segment.
                    newFolder.FileUrl = parentFolder.FileUrl + root.StorageInfo.PathSeparator + folderName;

                    parentFolder = newFolder;
                }

                FileItem fileItem = new FileItem(fileName)
                {
                    FileUrl = openedFile.FileUrl,
                    ServerModified = openedFile.LastModified.ToLocalTime(),
                    ServerSize = openedFile.Size,
                };

                parentFolder.Files.Add(fileItem);
                fileItem.Parent = parentFolder;

                var ext = Path.GetExtension(fileName);

                // The local copy is expected under the common root path at the record's relative
                // path, and the item is marked as a reopen.
                var newFaItem = new FileActivityItem(fileItem)
                {
                    Action = FileActivityAction.Open,
                    LocalPath = Path.Combine(esFolder, openedFile.RelPath),
                    Parameters = new OpenFileParameters()
                    {
                        IsFileReopen = true,
                    },
                };
                fileActivityHandler.AddToQueue(newFaItem);

            }
        }
    }
}
