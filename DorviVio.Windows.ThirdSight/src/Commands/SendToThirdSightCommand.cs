/*
 * Sends the selected files as one batch to an external ThirdSight application, downloading any
 * that are not synced first. Execute makes a unique temp folder and queues a download into it for
 * each unsynced file, while synced files are marked completed at once. Each download's Finished
 * event, or Execute itself when nothing was queued, calls FaItem_Finished. Once no item in the
 * shared fileActivityItems list is unfinished, it queues one custom multi-file activity. When that
 * activity runs, SendToThirdSight gathers the files, writes their paths into a list file and
 * launches the thirdsight: command with it.
 */
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using GalsaRio.Log;
using GalsaRio.PostSharp.Aspects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.ThirdSight.Commands
{
    public class SendToThirdSightCommand : ICommand
    {
        /// <summary>
        /// Formatted with the path of the list file written by SendToThirdSight, and the result is
        /// handed to Process.Start.
        /// </summary>
        private static string THIRD_SIGHT_COMMAND_TEMPLATE = "thirdsight:ThirdSight|ImportFilesAndDelete|{0}";

        private IView _view;
        private IFileActivityHandler _fileActivityHandler;

        private CommonService _commonService;
        private IDbContextHelper _dbContextHelper;

        [LazyLoad]
        static private string sSendToThirdSightString => $"{Application.Current.Resources["StringSendTo"]} {Application.Current.Resources["StringThirdSight"]}";
        [LazyLoad]
        static private char sSendToThirdSightIcon => (char)Application.Current.Resources["TSSentTo"];
        [LazyLoad]
        static private Style sFontAwesome5Style => Application.Current.Resources["FontAwesome5Solid"] as Style;

        private LocalStore.DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();

        private string RootPath => _commonService.RootPath;

        /// <summary>
        /// Holds the current batch and is shared between Execute and FaItem_Finished; Execute
        /// clears it, so a new call replaces the batch an earlier call is still waiting on.
        /// </summary>
        private List<FileActivityItem> fileActivityItems = new List<FileActivityItem>();
        public event EventHandler CanExecuteChanged;

        public SendToThirdSightCommand(
            IView view,
            LocalStore.IDbContextHelper dbContextHelper,
            Sync.Interfaces.IFileActivityHandler fileActivityHandler,
            CommonService commonService)
        {
            _view = view;
            _dbContextHelper = dbContextHelper;
            _fileActivityHandler = fileActivityHandler;
            _commonService = commonService;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var selectedItems = parameter as IList<object>;
            if (selectedItems == null || selectedItems.Count < 1)
            {
                _view.ShowMessageBox("Please select at least one file!");
                return;
            }

            // GetTempFileName creates an empty file with a unique name; deleting it and creating a
            // directory at the same path gives this batch its own folder.
            var tmp = Path.GetTempFileName();
            File.Delete(tmp);
            Directory.CreateDirectory(tmp);

            DownloadsDbContext db = DownloadsDb;
            fileActivityItems.Clear();
            var isAnyDownload = false;
            // Every selected element is cast to FileItem, so an element of any other type throws
            // InvalidCastException here.
            foreach (FileItem item in selectedItems)
            {
                var onlineItem = db.FindOneSyncOptionsIsSyncedByUrl(item.FileUrl, false);
                var isSynced = onlineItem.IsSynced;

                // CombineInFolder throws ArgumentException if the title would put the file outside
                // the temp folder.
                var faItem = new FileActivityItem(item)
                {
                    LocalPath = CombineInFolder(tmp, item.Title),
                };

                if (isSynced == false)
                {
                    faItem.Action = FileActivityAction.Download;
                    // The handler is attached before queueing, so a download that finishes at once
                    // still reports back.
                    faItem.Finished += FaItem_Finished;

                    _fileActivityHandler.AddToQueue(faItem);
                    isAnyDownload = true;
                }
                else
                {
                    // Synced files are not downloaded; SendToThirdSight copies them from the sync
                    // root into the temp folder when it runs.
                    faItem.Status = FileActivityStatus.Completed;
                }

                fileActivityItems.Add(faItem);
            }

            // With every file synced no download raises Finished, so the batch is handed on here.
            if (!isAnyDownload)
            {
                FaItem_Finished(null);
            }
        }

        private void FaItem_Finished(FileActivityItem finishedItem)
        {
            // Runs after every download, or once from Execute when none is queued; the batch is
            // handed on only once no item is unfinished.
            var wrongFile = fileActivityItems.Find(item => !item.IsFinished);
            if (wrongFile == null)
            {
                // A broken item only shows a message; the batch is still queued, and
                // SendToThirdSight then throws FileNotFoundException for the first file it can
                // neither find nor copy.
                var brokenFile = fileActivityItems.Find(item => item.IsBroken);
                if(brokenFile != null)
                {
                    _view.ShowMessageBox("Not all files are successfuly downloaded!");
                }

                var multiFileActivityItem = new MultiFileFileActivityItem(fileActivityItems.ConvertAll<StorageItem>(item => item.StorageItem));
                multiFileActivityItem.CustomAction = new CustomActionItem()
                {
                    Action = SendToThirdSight,
                    Description = sSendToThirdSightString,
                    Icon = new IconInfo()
                    {
                        Style = sFontAwesome5Style,
                        Code = sSendToThirdSightIcon
                    }
                };
                // All items were placed in the same temp folder, so the first item's directory is
                // that folder; the list is never empty because Execute returns early on an empty
                // selection.
                multiFileActivityItem.LocalPath = Path.GetDirectoryName(fileActivityItems.First().LocalPath);
                multiFileActivityItem.Action = FileActivityAction.Custom;

                _fileActivityHandler.AddToQueue(multiFileActivityItem);
            }
        }

        private void SendToThirdSight(FileActivityItem faItem)
        {
            List<StorageItem> storageItems = new List<StorageItem>();
            var sendToThirdSightFileActivityItem = faItem as MultiFileFileActivityItem;

            if (sendToThirdSightFileActivityItem != null)
            {
                storageItems.AddRange(sendToThirdSightFileActivityItem.Files);
            }
            else
            {
                storageItems.Add(faItem.StorageItem);
            }

            // One step per file plus one for the launch: with 3 files progress reads 25, 50 and
            // 75, then 100 after Process.Start.
            int totalProgressSteps = storageItems.Count + 1;
            var filesList = new List<string>();
            for (int i = 0; i < storageItems.Count; i++)
            {
                var item = storageItems[i];

                var localPath = CombineInFolder(faItem.LocalPath, item.Title);
                if (!File.Exists(localPath))
                {
                    // A file missing from the temp folder is copied from its synced location under
                    // RootPath; an existing temp copy is never overwritten.
                    var itemPath = Path.Combine(RootPath, item.RelativePath);
                    if (File.Exists(itemPath))
                    {
                        File.Copy(itemPath, localPath);
                    }
                }
                faItem.ProgressPercent = (100 * (i + 1)) / totalProgressSteps;

                if (!File.Exists(localPath))
                {
                    throw new FileNotFoundException("File not found!", localPath);
                }

                filesList.Add(localPath);
            }

            var tempFolderName = Path.GetFileName(faItem.LocalPath);
            Logger.Debug("Temp folder name - {0}", tempFolderName);
            // The list file is named after its folder and sits inside it, e.g. folder
            // C:\Temp\tmpA1.tmp gives C:\Temp\tmpA1.tmp\tmpA1.tmp, one file path per line.
            var tempFileName = Path.Combine(faItem.LocalPath, tempFolderName);
            Logger.Debug("Temp file name - {0}", tempFileName);

            File.WriteAllLines(tempFileName, filesList);

            Logger.Debug(String.Format(THIRD_SIGHT_COMMAND_TEMPLATE, tempFileName));
            Process.Start(String.Format(THIRD_SIGHT_COMMAND_TEMPLATE, tempFileName));

            faItem.ProgressPercent = 100;
        }

        /// <summary>
        /// Returns folder joined with name, but throws ArgumentException when the resolved path
        /// does not start with the folder plus a separator, compared case-insensitively; e.g.
        /// folder C:\t with name ..\x resolves to C:\x and throws, and a rooted name such as D:\y
        /// throws as well.
        /// </summary>
        private static string CombineInFolder(string folder, string name)
        {
            var combined = Path.Combine(folder, name);
            var basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(combined);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("File name leads outside the target folder.", nameof(name));
            }
            return combined;
        }
    }
}
