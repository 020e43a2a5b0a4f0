/*
 * Lets a debug settings panel save its options and move the program's local data folder to a new
 * home location. Save writes the panel's values into the common settings, the main configuration
 * and several static runtime switches, and broadcasts change messages. Moving the home folder is a
 * fixed sequence: Browse picks and confirms a folder, then ChangeHomeFolderPathProgressTask pauses
 * file activity, checks for locked files, copies the tree (recreating mapped-folder junctions),
 * switches the setting and deletes the old tree. The members here share _view for prompts and
 * _fileActivityHandler for pausing sync work and queueing backups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.Tasks;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.Preview.Modules.PreviewDocument;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Timers;
using DorviVio.Windows.Sync.Tasks.Backup;
using DorviVio.Windows.Sync.ViewModel.Backup.Parameters;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Config;
using GalsaRio.Common.Messages;
using GalsaRio.Common.Wpf.Utils;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    public partial class DebugUCState
    {
        private void Save(object parameter)
        {
            // The log level goes to the common settings store, while everything else below goes to
            // the main Configuration store.
            CommonSettings.Instance.UpdateSettings(config =>
            {
                config.LogDetailsLevel = this.LogLevel;
                return true;
            });

            Configuration.Instance.UpdateSettings(config =>
            {
                config.UserSettings.HomeFolder =this.HomeFolderPath;
                var settings = config.Debug;
                // An empty name is stored as null rather than as an empty string.
                settings.SystemName = String.IsNullOrEmpty(this.SystemNameString) ? null : this.SystemNameString;
                settings.IsShowCopyPath = this.IsShowCopyPath;
                settings.IsShowShareFiles = this.IsShowShareFiles;
                settings.IsUseFilesCache = this.IsUseFilesCache;
                settings.IsLoggingAllFSW = this.IsLogingAllFSW;
                settings.IsShowErrorsInFA = this.IsShowErrorsInFA;
                settings.IsMediaPlayerEnabled = this.IsMediaPlayerEnabled;
                settings.MediaPlayerExtensions = this.MediaPlayerExtensions;
                settings.UpdateChannelId = this.UpdateChannelId;

                // This has to be read before the overwrite on the next line. The backup list is
                // rebuilt only when the flag actually toggles.
                bool isChanged = settings.IsUserBackupEnabled != (IsUserBackupEnabled);
                settings.IsUserBackupEnabled = IsUserBackupEnabled;
                // Every save broadcasts the updated debug settings, whether or not any value
                // changed.
                Messenger.Default.Send(new DebugSettingsChangedMessage(settings));

                if (isChanged)
                {
                    // A toggle in either direction sends the same AddToBackup request.
                    Messenger.Default.Send(new BackupMessage { BackupAction = BackupAction.AddToBackup });
                }


                return true;
            });

            // Applies the new level to the running logger as well as to the stored setting.
            GalsaRio.Log.Logger.SetLogDetailsLevel(LogLevel);
            if (ShareSoapHandler.Instance.TlsProtocolConfigured != TlsModeConfigured)
            {
                // Each prompt treats any answer other than No as consent, so when _view is null
                // every step in this block runs without asking.
                if (_view?.ShowMessageBox("Do you want to set Configured ?", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.No)
                {
                    ShareSoapHandler.Instance.TlsProtocolConfigured = TlsModeConfigured;
                    if (_view?.ShowMessageBox("Reset Token ?", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.No)
                    {
                        ShareSoapHandler.Instance.ResetToken();
                    }
                }
                // This prompt is asked even when the previous one was declined, so the
                // process-wide protocol can change while the handler's setting stays as it was.
                if (_view?.ShowMessageBox("Do you want to set .Net ServicePointManager ?", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.No)
                {
                    ShareSoapHandler.SetServicePointManagerTlsProtocol(TlsModeConfigured);
                }
            }
            DownloadTask.DownloadThreads = DownloadThreadsNo;
            DownloadTask.DownloadThreadsMinSize = DownloadMinSize;
            App.Instance.FileActivityHandler.MaxTasks = FileActivityThreadsNo;
            PreviewDocumentWindow.BrowserControlName= PreviewBrowserName;
            PreviewDocumentWindow.IsEnablePreviewThumbnail= IsPreviewEnableThumbnail;
            PreviewDocumentWindow.IsStopBeforeLoad =  IsPreviewStopBeforeLoad;
            PreviewDocumentWindow.IsShowErrors = IsPreviewShowErrors;
            // Re-reads the state after all stores and static values have been updated.
            Initialize();
        }

        /// <summary>
        /// Builds a readable list of the protocol flags set on ServicePointManager; for example,
        /// with Tls11 and Tls12 set it returns "Tls11 | Tls12". Only the four listed flags are
        /// tested, so a value with none of them set gives an empty string.
        /// </summary>
        private string GetServicePointManagerProtocols()
        {
            List<string> result = new List<string>();
            foreach (SecurityProtocolType protocolType in new SecurityProtocolType[]
            {
                SecurityProtocolType.Ssl3,
                SecurityProtocolType.Tls,
                SecurityProtocolType.Tls11,
                SecurityProtocolType.Tls12
            })
            {
                if ((System.Net.ServicePointManager.SecurityProtocol & protocolType) != 0)
                {
                    result.Add(protocolType.ToString());
                }
            }

            return String.Join(" | ", result);
        }

        /// <summary>
        /// Lets the user pick a new home folder and, after two checks, hands it to
        /// ChangeHomeFolderPath.
        /// </summary>
        private void Browse(object parameter)
        {
            var dlg = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog { IsFolderPicker = true, Title = "Select a folder to map MELNOLIX Share into", InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer) };
            // A cancelled dialog gives null, which the next check turns into a silent return.
            string path = dlg.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok ? dlg.FileName : null;

            if (!String.IsNullOrEmpty(path))
            {
                // Rejects the current folder and anything inside it. The appended backslash keeps
                // siblings valid: with HomeFolderPath "C:\Data", "C:\Data\Sub" is rejected but
                // "C:\DataX" passes. The comparison is case-sensitive.
                if (path == HomeFolderPath || path.StartsWith(HomeFolderPath + "\\"))
                {
                    _view.ShowMessageBox(LocaleStrings.Instance.DorviVioCHFSameLocation);
                    return;
                }
                // The prompt shows the derived data folder under the chosen path, which is where
                // the files will actually go.
                if (_view.ShowMessageBox(LocaleStrings.Instance.DorviVioCHFPrompt + " " + DorviVio.Windows.Common.Constants.GetDorviVioFolderForHome(path), "Are you sure?", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    ChangeHomeFolderPath(path);
                }
            }
        }


        /// <summary>
        /// Runs the home folder move and returns true only when copy, settings switch and deletion
        /// all finished; any failure, lock or cancellation before the switch returns false. The
        /// handler is paused first and resumed in finally, so every early return also resumes it.
        /// </summary>
        private bool ChangeHomeFolderPathProgressTask(ProgressWindow wnd, CancellationToken ct, object parameter)
        {
            bool isResult = false;
            string finalPath = parameter?.ToString() ?? "";
            _fileActivityHandler.Pause();
            try
            {
                wnd.SetMessage(LocaleStrings.Instance.StoppingSync);
                // Blocks until running sync tasks end, so no task writes into the old tree while
                // it is checked and copied.
                _fileActivityHandler.CancelAllTaskAndWait(false).Wait();

                // The old location comes from Configuration, but the new one is written to
                // CommonSettings further down.
                var oldPath = DorviVio.Windows.Common.Constants.GetDorviVioFolderForHome(Configuration.Instance.UserSettings.HomeFolder);
                wnd.SetProgressMode(true);
                wnd.SetMessage("Check files at original location.");

                // Stops before anything is copied if a file in the old tree is in use.
                if (AnyFileIsLocked(wnd, ct, oldPath))
                {
                    _view.ShowMessageBox(LocaleStrings.Instance.DorviVioCHFFail, MessageBoxButton.OK, MessageBoxImage.Error);
                    return isResult;
                }
                if (ct.IsCancellationRequested) return isResult;

                wnd.SetMessage("Copy files to new location.");

                var newPath = DorviVio.Windows.Common.Constants.GetDorviVioFolderForHome(finalPath);
                try
                {
                    var files = Directory.GetFileSystemEntries(oldPath, "*", SearchOption.AllDirectories);
                    // The total counts every file and folder under the old tree, matching how
                    // DirectoryCopy advances index.
                    wnd.UpdateProgressBar(files.Length, 0);
                    int index = 0;
                    DirectoryCopy(wnd, ct, oldPath, newPath, ref index, files.Length);
                }
                catch (Exception copyEx)
                {
                    // A thread abort ends the move silently, without an error box.
                    if (copyEx is System.Threading.ThreadAbortException) return isResult;
                    _view.ShowMessageBox("Error copy files to new location - " + copyEx.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    return isResult;
                }
                if (ct.IsCancellationRequested) return isResult;

                // From here on the new location is active, so a failure or cancellation while
                // deleting leaves the copy in use and the old tree partly in place.
                CommonSettings.Instance.UpdateSettings(config =>
                {
                    config.HomeFolder = finalPath;
                    return true;
                });

                // Runs the common service and then notifies the shell through SHChangeNotify,
                // after the new setting is stored.
                CommonService.Instance.Process(null);
                DorviVio.Windows.ShellEx.OverlayIconsBase.SHChangeNotify(0x08000000, 0x0000, IntPtr.Zero, IntPtr.Zero);

                wnd.SetMessage("Delete files at old location.");
                try
                {
                    DeleteOldDirectory(wnd, ct, oldPath);
                }
                catch (Exception deleteEx)
                {
                    if (deleteEx is System.Threading.ThreadAbortException) return isResult;
                    _view.ShowMessageBox("Error delete files at old location - " + deleteEx.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    return isResult;
                }

                // Cancellation inside DeleteOldDirectory also reaches this line, because that
                // method returns normally when cancelled.
                isResult = true;
            }
            catch (Exception ex)
            {
                if (ex is System.Threading.ThreadAbortException) return isResult;
                // show error
                _view.ShowMessageBox("Error change home path - " + ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                _fileActivityHandler.Resume();
            }
            return isResult;
        }

        /// <summary>
        /// Deletes the old tree in two passes: the first drops mapped folders and everything under
        /// them from the list, and the second deletes the remaining entries deepest-first.
        /// </summary>
        private void DeleteOldDirectory(ProgressWindow wnd, CancellationToken ct, string oldPath)
        {
            Logger.Info("oldPath - " + oldPath);

            var files = Directory.GetFileSystemEntries(oldPath, "*", SearchOption.AllDirectories);


            // Uses 1 for an empty tree so the bar never gets a zero total.
            wnd.UpdateProgressBar(files.Length > 0 ? files.Length : 1, 0);

            List<string> entriesTolDeleted = files.ToList();
            // The root is added so that it is deleted last, after its contents.
            entriesTolDeleted.Insert(0, oldPath);
            // The sort puts every folder before the entries inside it, so the first pass meets a
            // linked folder before anything under it and can drop all of those entries.
            entriesTolDeleted.Sort((string f1, string f2) => f1.CompareTo(f2));

            for (int i = 0; i < entriesTolDeleted.Count; i++)
            {
                if (ct.IsCancellationRequested) break;

                // if Link - remove link entries
                var attr = File.GetAttributes(entriesTolDeleted[i]);
                if ((attr & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                {
                    var dir = entriesTolDeleted[i] + "\\";
                    Logger.Info("Mapped folder found - " + dir);
                    // Example: with "C:\H", "C:\H\L", "C:\H\L\a.txt" and "C:\H\b.txt", where L is
                    // a link, L and "C:\H\L\a.txt" are dropped, leaving "C:\H" and "C:\H\b.txt".
                    // Only entries from i onward are scanned, because after the sort nothing
                    // earlier can lie under the link.
                    entriesTolDeleted.RemoveAt(i);
                    for (int j = entriesTolDeleted.Count - 1; j >= i; j--)
                    {
                        if (entriesTolDeleted[j].StartsWith(dir))
                            entriesTolDeleted.RemoveAt(j);
                    }
                    // Steps back so that the entry which has moved into position i is checked too.
                    i--;
                    continue;
                }
            }

            if (ct.IsCancellationRequested) return;
            // Walking backwards deletes children before their parent folder.
            for (int i = entriesTolDeleted.Count - 1; i >= 0; i--)
            {
                if (ct.IsCancellationRequested) break;

                var entry = entriesTolDeleted[i];
                // Clears attributes such as read-only that would otherwise block the delete.
                File.SetAttributes(entry, FileAttributes.Normal);
                if (File.Exists(entry))
                    FileDelete(entry);
                else if (Directory.Exists(entry))
                    DirectoryDelete(entry);

                // Progress counts entries handled so far; with 3 entries, i=2 shows 1 and i=0
                // shows 3.
                wnd.UpdateProgressBar(entriesTolDeleted.Count, entriesTolDeleted.Count - i);
            }
        }

        /// <summary>
        /// Returns true when the lock scan finds any locked file or throws an IOException. Other
        /// exceptions reach the caller's outer catch.
        /// </summary>
        private bool AnyFileIsLocked(ProgressWindow wnd, CancellationToken ct, string path)
        {
            bool isResult = false;
            try
            {
                // Get all locked files
                var lockedFiles = RemoveFromSyncTask.GetLockedFilesInFolder(wnd, ct, path, true);
                isResult = (lockedFiles != null && lockedFiles.Count > 0);
            }
            catch (IOException)
            {
                isResult = true;
            }
            return isResult;
        }

        /// <summary>
        /// Failures are logged and broadcast but never thrown, so one undeletable file doesn't stop
        /// the rest of the deletion.
        /// </summary>
        private void FileDelete(string fileName)
        {
            try
            {
                Logger.Info("delete file - " + fileName);
                File.Delete(fileName);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                Messenger.Default.Send(new ProcessExceptionMessage { Source = this, Exception = e });
            }
        }

        /// <summary>
        /// Like FileDelete, it swallows failures; deletion is recursive, so any contents left
        /// inside go with the folder.
        /// </summary>
        private void DirectoryDelete(string directoryName)
        {
            try
            { 
                Logger.Info("delete directory - " + directoryName);
                Directory.Delete(directoryName,true);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                Messenger.Default.Send(new ProcessExceptionMessage { Source = this, Exception = e });
            }
        }
        /// <summary>
        /// Copies a tree recursively while advancing index once per file and once per subfolder, so
        /// that it ends equal to total. Example: a.txt plus folder S holding b.txt gives total 3;
        /// a.txt makes 1, b.txt 2, and finishing S makes 3.
        /// </summary>
        private void DirectoryCopy(ProgressWindow wnd, CancellationToken ct, string sourceDirName, string destDirName, ref int index, int total)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }
            // A mapped folder is not copied; a junction to the same target is created at the
            // destination instead.
            if ((File.GetAttributes(sourceDirName) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
            {
                var target = GalsaRio.Common.WinApiProvider.GetSymbolicLinkTarget(sourceDirName);
                if (String.IsNullOrEmpty(target))
                {
                    throw new Exception("Cannot get target of Mapped Folder - " + sourceDirName);
                }
                if (!GalsaRio.Common.WinApiProvider.CreateJunction(destDirName, target, true))
                {
                    throw new Exception("Cannot create symbolic link at new location - " + destDirName + ", to - " + target);
                }
                var lnkCount = Directory.GetFileSystemEntries(sourceDirName, "*", SearchOption.AllDirectories);
                // Skips the progress past the link's contents; the caller then adds one for the
                // link itself, as it does for any subfolder.
                index += lnkCount.Length;
                return;
            }

            // If the destination directory doesn't exist, create it.
            if (!System.IO.Directory.Exists(destDirName))
            {
                System.IO.Directory.CreateDirectory(destDirName);
            }

            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                if (ct.IsCancellationRequested) break;

                string temppath = System.IO.Path.Combine(destDirName, file.Name);
                // Existing files at the destination are overwritten.
                file.CopyTo(temppath, true);
                index++;
                wnd.UpdateProgressBar(total, index);
            }
            // Checked again so that a cancel during the file loop doesn't go on into the
            // subfolders.
            if (ct.IsCancellationRequested) return;

            foreach (DirectoryInfo subdir in dirs)
            {
                if (ct.IsCancellationRequested) break;

                string temppath = System.IO.Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(wnd, ct, subdir.FullName, temppath, ref index, total);
                index++;
                wnd.UpdateProgressBar(total, index);
            }
        }

        /// <summary>
        /// Queues an immediate backup on the file activity handler, marked as a start-now run
        /// through its parameters.
        /// </summary>
        private void StartBackupNow(object parameter)
        {
            BackupTaskParameters fileActivityItemParameters = new BackupTaskParameters
            {
                IsStartBackupNow = true
            };

            FileActivityTimerItem backupTimer = new FileActivityTimerItem(typeof(BackupTask))
            {
                Parameters = fileActivityItemParameters
            };
            _fileActivityHandler.AddToQueue(backupTimer);
        }

    }
}
