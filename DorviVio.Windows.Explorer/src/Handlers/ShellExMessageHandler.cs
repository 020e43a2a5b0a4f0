/*
 * Receives requests from the Explorer shell extension as window messages on a hidden HwndSource
 * and turns them into sync-client actions: logging dumps, popups, copying files into the sync
 * folder, creating and removing folder junctions, sharing, version history, conflict resolution,
 * check-out, check-in and backup. WndProc dispatches on the message id, and for WM_COPYDATA on the
 * wParam code, to WmCopyDataHandler, which reads the string payload and calls one handler that
 * returns an int sent back to the caller. The handlers look up the downloads database, the site
 * configuration and the file-activity queue, and they pass longer work on through messenger
 * messages, the upload queue or worker threads. Check-out and undo check-out run on background
 * threads, and GetFileCheckedOut reads the path fields those threads set while they run.
 * GetOverlayStatus works out the badge state of a path and answers both the status-query messages
 * and GetOverlayStatusMessage sent over the default messenger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Xml;
using System.Xml.Serialization;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Wpf.ViewModel.PromptWindow;
using DorviVio.Windows.Common.Wpf.Windows;
using DorviVio.Windows.ContextMenuEx.Model;
using DorviVio.Windows.Explorer.Messages.App;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Common.Messages;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using CopyDataStruct = GalsaRio.Common.WinApiProvider.COPYDATASTRUCT;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;


namespace DorviVio.Windows.Explorer.Handlers
{
    /// <summary>
    /// Owns the hidden message window and every handler behind it. Build one instance with the
    /// window name that the shell extension looks for; the hook and the messenger registration both
    /// begin in the constructor.
    /// </summary>
    public class ShellExMessageHandler
    {
        /// <summary>
        /// Standard Win32 window-style bits, used in the constructor to keep the message window
        /// hidden and transparent to mouse input.
        /// </summary>
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_EX_TRANSPARENT = 0x20;

        /// <summary>
        /// Standard Win32 message whose lParam points to a COPYDATASTRUCT; WndProc reads the string
        /// payload from it and uses wParam as the command code.
        /// </summary>
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Message ids that carry no payload and are handled directly in WndProc.
        /// </summary>
        private const int WM_ES_LOG_MESSAGES_DUMP = 1047;
        private const int WM_ES_LOG_CONFIG_DUMP = 1048;
        private const int WM_ES_SINGLE_INSTANCEPOPUP = 1049;

        /// <summary>
        /// Command codes carried in wParam of WM_COPYDATA. They are matched only inside the
        /// WM_COPYDATA branch, so 1049 here does not clash with the WM_ES_SINGLE_INSTANCEPOPUP
        /// message id of the same value.
        /// </summary>
        private const int WM_ES_PREVIEW = 1049;
        private const int WM_ES_ADD_FILE_TO_SYNC = 1058;
        private const int WM_ES_CREATE_SYMLINK = 1032;
        private const int WM_ES_REMOVE_SYMLINK = 1043;
        private const int WM_ES_SHARE_FILE = 1044;
        private const int WM_ES_OPEN_VERSIONS = 1039;
        private const int WM_ES_CONFLICT_RESOLVE = 1051;
        private const int WM_ES_FILE_CHECKED_OUT = 1053;
        private const int WM_ES_FILE_CHECK_OUT = 1054;
        private const int WM_ES_FILE_UNDO_CHECK_OUT = 1056;
        private const int WM_ES_FILE_CHECK_IN = 1055;
        private const int WM_ES_ADD_TO_BACKUP = 1059;
        /// <summary>
        /// Query codes that answer 1 or 0 for the given path according to GetOverlayStatus.
        /// </summary>
        private const int WM_ES_IS_HAS_CHECKED_OUT_FILES = 1057;
        private const int WM_ES_IS_SYNCED = 1040;
        private const int WM_ES_IS_SYNCING = 1041;
        private const int WM_ES_IS_WARNING_FILES = 1042;
        private const int WM_ES_IS_CONFLICT_FILES = 1050;
        private const int WM_ES_IS_CONFLICT_FOLDER = 1052;

        private IMessenger _messenger;
        private IDbContextHelper _dbContextHelper;
        private IFileActivityHandler _fileActivityHandler;
        private FileSystemWatcherService _fileSystemWatcher;
        private CommonService _commonService;
        private StorageSoapHandler _storageSoapHandler;
        private UploadQueueService _uploadQueueService;

        /// <summary>
        /// Worker for the latest check-out request and the path it is handling; the path is
        /// non-null only while CheckOutThread_Main runs, and GetFileCheckedOut reads it to report
        /// 3.
        /// </summary>
        private Thread checkOutThread;
        private String checkOutThreadPath;

        /// <summary>
        /// Worker for the latest undo check-out request and its path; the path is non-null only
        /// while UndoCheckOutThread_Main runs, and GetFileCheckedOut reads it to report 4.
        /// </summary>
        private Thread undoCheckOutThread;
        private String undoCheckOutThreadPath;

        /// <summary>
        /// The hidden message window; its Handle is the window that receives the shell extension's
        /// messages.
        /// </summary>
        public HwndSource window;

        /// <summary>
        /// Asks the helper for a context on every access, so each handler reads it into a local
        /// once and reuses that local.
        /// </summary>
        private DownloadsDbContext DownloadsDb => _dbContextHelper.DownloadsDb();
       

        /// <summary>
        /// Creates the message window first and then stores the services; WndProc can only run once
        /// messages are pumped on this thread, so every field is set before any handler uses it.
        /// </summary>
        public ShellExMessageHandler(String windowName, IMessenger messenger, IDbContextHelper dbContextHelper, IFileActivityHandler fileActivityHandler, FileSystemWatcherService fileSystemWatcher, CommonService commonService, StorageSoapHandler storageSoapHandler, UploadQueueService uploadQueueService)
        {
            HwndSourceParameters parameters = new HwndSourceParameters(windowName);
            // Takes the visible bit out of the default style so the message window never appears
            // on screen.
            parameters.WindowStyle -= WS_VISIBLE;
            parameters.ExtendedWindowStyle |= WS_EX_TRANSPARENT;
            window = new HwndSource(parameters);
            // From here on, every message sent to the window passes through WndProc before default
            // processing.
            window.AddHook(WndProc);

            _messenger = messenger;
            _dbContextHelper = dbContextHelper;
            _fileActivityHandler = fileActivityHandler;
            _fileSystemWatcher = fileSystemWatcher;
            _commonService = commonService;
            _storageSoapHandler = storageSoapHandler;
            _uploadQueueService = uploadQueueService;

            // Registers on the default messenger instead of the injected one, so overlay requests
            // sent through Messenger.Default reach GetOverlayStatusMessageHandler.
            Messenger.Default.Register<GetOverlayStatusMessage>(this, GetOverlayStatusMessageHandler);
        }

        /// <summary>
        /// Hook procedure for the hidden window. It sets handled only for known ids and codes and
        /// leaves other messages to default processing. The return value goes back to the sender of
        /// a WM_COPYDATA: the handler's int, or -1 when the handler throws.
        /// </summary>
        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            IntPtr result = IntPtr.Zero;

            if (msg == WM_ES_LOG_MESSAGES_DUMP)
            {
                Logger.DumpLastMessages();
                handled = true;
            }
            else if (msg == WM_ES_LOG_CONFIG_DUMP)
            {
                // Loads the current configuration and masks the user and storage passwords before
                // the XML is written to the debug log.
                var config = new SettingsSerializer<Configuration>().Load();
                config.UserSettings.Password = "*****";
                config.Storages.ForEach(s => s.Password = "*****");
                var ser = new XmlSerializer(typeof(Configuration));
                StringWriter strWriter = new StringWriter();
                XmlTextWriter xmlWriter = new XmlTextWriter(strWriter);
                ser.Serialize(xmlWriter, config);
                Logger.Debug(strWriter.ToString());
                handled = true;
            }
            else if (msg == WM_ES_SINGLE_INSTANCEPOPUP)
            {
                _messenger.Send<SingleInstancePopupMessage>(new SingleInstancePopupMessage());
                handled = true;
            }
            else if(msg == WM_COPYDATA)
            {
                // WM_COPYDATA commands: each branch names the handler, says whether the root
                // folder prefix is stripped from the payload first (true), and may give a custom
                // log message for failures.
                if(wParam == (IntPtr)WM_ES_PREVIEW)
                {
                    // Preview needs no handler of its own; it raises the single-instance popup
                    // with the full path received.
                    result = WmCopyDataHandler(lParam, false, p =>
                    {
                        _messenger.Send<SingleInstancePopupMessage>(new SingleInstancePopupMessage { Path = p });
                        return 0;
                    });
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_ADD_FILE_TO_SYNC)
                {
                    // The payload is XML describing the source files and a target folder under the
                    // root; a failure logs this message and returns -1.
                    result = WmCopyDataHandler(lParam, false, AddFileToSync, 
                        (p, ex) => $" +++++ Add File {p} To Sync error - {ex.Message}");
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_CREATE_SYMLINK)
                {
                    result = WmCopyDataHandler(lParam, false, CreateSymLink, 
                        (p, ex) => $" +++++ Create SymLink {p} error - {ex.Message}");
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_REMOVE_SYMLINK)
                {
                    result = WmCopyDataHandler(lParam, false, RemoveSymLink,
                        (p, ex) => $" +++++ Remove SymLink {p} error - {ex.Message}");
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_SHARE_FILE)
                {
                    result = WmCopyDataHandler(lParam, false, ShareFile);
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_OPEN_VERSIONS)
                {
                    // Version history and the check-out commands take paths relative to the root,
                    // so WmCopyDataHandler strips the root prefix for them.
                    result = WmCopyDataHandler(lParam, true, OpenVersions);
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_CONFLICT_RESOLVE)
                {
                    result = WmCopyDataHandler(lParam, false, ConflictResolve);
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_FILE_CHECKED_OUT)
                {
                    // Returns a check-out state code from 0 to 4; see GetFileCheckedOut.
                    result = WmCopyDataHandler(lParam, true, GetFileCheckedOut);
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_FILE_CHECK_OUT)
                {
                    result = WmCopyDataHandler(lParam, true, CheckOutFile);
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_FILE_UNDO_CHECK_OUT)
                {
                    result = WmCopyDataHandler(lParam, true, UndoCheckOutFile);
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_FILE_CHECK_IN)
                {
                    result = WmCopyDataHandler(lParam, true, CheckInFile);
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_ADD_TO_BACKUP)
                {
                    result = WmCopyDataHandler(lParam, true, AddToBackup);
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_IS_HAS_CHECKED_OUT_FILES)
                {
                    // The lambda writes errorMessage through the captured variable; it is logged
                    // only after WmCopyDataHandler returns, once per query.
                    string errorMessage = null;
                    result = WmCopyDataHandler(lParam, false, p =>
                    {
                        var status = GetOverlayStatus(p, false, out errorMessage);
                        // 1 when the path or something under it is checked out, whether by this
                        // user or another; 0 otherwise, including on errors.
                        return status == OverlayStatus.CheckedOutByMe
                               || status == OverlayStatus.CheckedOut ? 1 : 0;
                    });
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Logger.Error(errorMessage);
                    }
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_IS_SYNCED)
                {
                    string errorMessage = null;
                    result = WmCopyDataHandler(lParam, false, p =>
                    {
                        var status = GetOverlayStatus(p, false, out errorMessage);
                        return status == OverlayStatus.Green ? 1 : 0;
                    });
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Logger.Error(errorMessage);
                    }
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_IS_SYNCING)
                {
                    string errorMessage = null;
                    result = WmCopyDataHandler(lParam, false, p =>
                    {
                        var status = GetOverlayStatus(p, false, out errorMessage);
                        return status == OverlayStatus.Processing ? 1 : 0;
                    });
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Logger.Error(errorMessage);
                    }
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_IS_CONFLICT_FILES)
                {
                    string errorMessage = null;
                    result = WmCopyDataHandler(lParam, false, p =>
                    {
                        var status = GetOverlayStatus(p, false, out errorMessage);
                        return status == OverlayStatus.Conflict ? 1 : 0;
                    });
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Logger.Error(errorMessage);
                    }
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_IS_WARNING_FILES)
                {
                    string errorMessage = null;
                    result = WmCopyDataHandler(lParam, false, p =>
                    {
                        var status = GetOverlayStatus(p, false, out errorMessage);
                        return status == OverlayStatus.Error ? 1 : 0;
                    });
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Logger.Error(errorMessage);
                    }
                    handled = true;
                }
                else if (wParam == (IntPtr)WM_ES_IS_CONFLICT_FOLDER)
                {
                    string errorMessage = null;
                    result = WmCopyDataHandler(lParam, false, p =>
                    {
                        // Same conflict test as WM_ES_IS_CONFLICT_FILES, but thisFileOnly is true,
                        // so conflicts in files below the folder are ignored.
                        var status = GetOverlayStatus(p, true, out errorMessage);
                        return status == OverlayStatus.Conflict ? 1 : 0;
                    });
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Logger.Error(errorMessage);
                    }
                    handled = true;
                }
            }
            

            return result;
        }

        /// <summary>
        /// Wraps the single path in a list and leaves the backup to whatever handles BackupMessage;
        /// it returns 0 whether or not that succeeds.
        /// </summary>
        private int AddToBackup(string relPath)
        {
            var paths = new List<string>();
            paths.Add(relPath);
            _messenger.Send(new BackupMessage { Paths = paths });
            return 0;
        }

        /// <summary>
        /// Shows a message box and sends nothing when the relative path is empty or has no
        /// downloads record, or when the file is still waiting in the upload queue. Otherwise it
        /// sends CheckInFileMessage with the site and server URL. It returns 0 in every case.
        /// </summary>
        private int CheckInFile(string relPath)
        {
            var downloadsDb = DownloadsDb;
            if (string.IsNullOrEmpty(relPath) || !downloadsDb.ExistsFile(relPath))
            {
                MessageBox.Show(LocaleStrings.Instance.StringFileNotSyncedError, Path.GetFileName(relPath),
                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
                Logger.Info("WM_ES_FILE_CHECK_IN: File not found on storage - {0}", relPath);
            }
            else
            {
                var fullPath = Path.Combine(_commonService.RootPath, relPath);
                // IsFileInQueue matches the full local path and only items still queued, so the
                // relative path is joined to the root first.
                if (IsFileInQueue(fullPath))
                {
                    MessageBox.Show(LocaleStrings.Instance.StringCheckInErrorInUploadQueue, Path.GetFileName(relPath),
                        MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
                    return 0;
                }

                // Maps the relative path to its configured site and builds the server URL that the
                // check-in handler acts on.
                var site = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(relPath);
                var serverPath = site.GetServerPath(relPath);
                _messenger.Send(new CheckInFileMessage {
                    Storage = site,
                    FileUrl = serverPath
                });
            }
            return 0;
        }

        /// <summary>
        /// Needs a synced file and a Yes on the confirmation box, then starts a background thread
        /// and returns 0 at once, without waiting for the server.
        /// </summary>
        private int UndoCheckOutFile(string relPath)
        {
            var downloadsDb = DownloadsDb;
            if (string.IsNullOrEmpty(relPath) || !downloadsDb.ExistsFile(relPath))
            {
                MessageBox.Show(LocaleStrings.Instance.StringFileNotSyncedError, Path.GetFileName(relPath),
                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
                Logger.Error("WM_ES_FILE_UNDO_CHECK_OUT: File not found on storage - {0}", relPath);
            }
            else
            {
                // MessageBoxOptions.DefaultDesktopOnly lets the box appear even though this
                // process has no visible window.
                DialogResult dialogResult = MessageBox.Show(LocaleStrings.Instance.StringUndoCheckOutConfirm, Path.GetFileName(relPath), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (dialogResult == DialogResult.Yes)
                {
                    // Each request makes a new thread and overwrites the field, so the field
                    // refers only to the latest one.
                    this.undoCheckOutThread = new Thread(UndoCheckOutThread_Main);
                    this.undoCheckOutThread.Start(relPath);
                }
            }
            return 0;
        }

        /// <summary>
        /// Worker thread for undo check-out. While it runs, undoCheckOutThreadPath holds its path
        /// so status queries report 4. It calls the server, clears the local lock and reports the
        /// outcome in a message box; the finally block resets both fields however it ends.
        /// </summary>
        void UndoCheckOutThread_Main(object oPath)
        {
            try
            {
                // The assignment stores the path in the shared field and in the local at once; a
                // null argument becomes an empty string.
                var path = (undoCheckOutThreadPath = oPath != null ? oPath.ToString() : "");
                var rootPath = _commonService.RootPath;
                // Strips the root again in case an absolute path arrives; a path that is already
                // relative passes through as it is.
                var rPath = path.StartsWith(rootPath) ? path.Substring(rootPath.Length) : path;

                var site = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(rPath);
                var serverPath = site.GetServerPath(rPath);
                try
                {
                    // Blocks this worker on the SOAP task. A fault comes out as an
                    // AggregateException, which the catch below unwraps.
                    var fi = _storageSoapHandler.UndoCheckOutFile(site.Name, serverPath).Result.Result;
                    string warningMessage = null;
                    var downloadsDb = DownloadsDb;
                    var localFile = downloadsDb.FindOneFileByName(rPath);
                    // Clears the lock and owner in the local record right after the server call
                    // succeeds, before the server metadata is known.
                    downloadsDb.UpdateFile((Files)localFile, f =>
                    {
                        f.CheckedOutLock = false;
                        f.CheckedOutBy = null;
                    });
                    // Copies the server's time, creation time and size onto the record object;
                    // when undo returns no info, one GetFileInfo call fetches it.
                    if (fi != null)
                    {
                        localFile.ServerLMT = fi.ServerTime;
                        localFile.ServerCreationTime = fi.ServerCreationTime;
                        localFile.ServerSize = fi.ServerSize;
                    }
                    else
                    {
                        // If GetFileInfo also fails, only a warning is logged and the success box
                        // is still shown below.
                        Logger.LogW("!!! UndoCheckOut returned NULL !!! Calling GetFileInfo");
                        try
                        {
                            fi = _storageSoapHandler.GetFileInfo(site.Name, serverPath).Result.Result;
                            localFile.ServerLMT = fi.ServerTime;
                            localFile.ServerCreationTime = fi.ServerCreationTime;
                            localFile.ServerSize = fi.ServerSize;
                        }
                        catch (Exception ex)
                        {
                            Logger.Warn(ex);
                        }
                    }
                    
                    // warningMessage stays null on this path, so the box shows only the success
                    // text.
                    MessageBox.Show(LocaleStrings.Instance.StringUndoCheckOutSuccess + (string.IsNullOrEmpty(warningMessage) ? "" : "\n\nWarning: " + warningMessage),
                        Path.GetFileName(path), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
                }
                catch (SoapHandlerException shex)
                {
                    showApiErrorMessageBox(shex, LocaleStrings.Instance.StringUndoCheckOutError, Path.GetFileName(path));
                }
                catch (AggregateException fex)
                {
                    // Handle shows a box for each SoapHandlerException and counts it as handled;
                    // any other inner exception makes Handle throw again, and the outer catch logs
                    // it.
                    fex.Handle(_ex => _ex is SoapHandlerException sh &&
                        showApiErrorMessageBox(sh, LocaleStrings.Instance.StringUndoCheckOutError, Path.GetFileName(path)));
                }
            }
            catch (Exception ex)
            {
                Logger.LogE(ex);
            }
            finally
            {
                // Clearing the fields in finally lets GetFileCheckedOut fall through to the
                // database once the worker is done, even after an error.
                this.undoCheckOutThread = null;
                this.undoCheckOutThreadPath = null;
            }
        }

        /// <summary>
        /// Formats the localized template with the exception message as {0}. Returning true lets it
        /// serve directly as an AggregateException.Handle predicate that marks the exception
        /// handled.
        /// </summary>
        private bool showApiErrorMessageBox(SoapHandlerException shex, string message, string fileName)
        {
            MessageBox.Show(String.Format(message, shex.Message), fileName,
                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                MessageBoxOptions.DefaultDesktopOnly);
            return true;
        }

        /// <summary>
        /// Checks that the file is synced and then hands the server call to a background thread;
        /// the return value is 0 either way, and the outcome appears in a message box.
        /// </summary>
        private int CheckOutFile(string relPath)
        {
            var downloadsDb = DownloadsDb;
            if (string.IsNullOrEmpty(relPath) || !downloadsDb.ExistsFile(relPath))
            {
                MessageBox.Show(LocaleStrings.Instance.StringFileNotSyncedError, Path.GetFileName(relPath),
                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
                this.LogI("WM_ES_FILE_CHECK_OUT: File not found on storage - {0}", relPath);
            }
            else
            {
                // Like undo check-out, the field holds only the most recently started worker.
                this.checkOutThread = new Thread(CheckOutThread_Main);
                this.checkOutThread.Start(relPath);
            }
            return 0;
        }

        /// <summary>
        /// Worker for check-out. It publishes its path for status queries, resolves the site and
        /// server URL, calls the server and stores the lock state from the reply.
        /// </summary>
        void CheckOutThread_Main(object oPath)
        {
            try
            {
                var path = (checkOutThreadPath = oPath != null ? oPath.ToString() : "");
                var rootPath = _commonService.RootPath;
                var rPath = path.StartsWith(rootPath) ? path.Substring(rootPath.Length) : path;

                var site = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(rPath);
                var serverPath = site.GetServerPath(rPath);
                try
                {
                    // Blocks on the SOAP task; a fault is reported through the AggregateException
                    // catch below.
                    var fi = _storageSoapHandler.CheckOutFile(site.Name, serverPath).Result.Result;
                    var downloadsDb = DownloadsDb;
                    var localFile = downloadsDb.FindOneFileByName(rPath);
                    // Copies the lock flag and owner from the server reply into the local record;
                    // GetOverlayStatus later turns them into CheckedOutByMe or CheckedOut.
                    downloadsDb.UpdateFile((Files)localFile, f =>
                    {
                        f.CheckedOutLock = fi.CheckedOutLock;
                        f.CheckedOutBy = fi.CheckOutBy;
                    });
                    MessageBox.Show(LocaleStrings.Instance.StringCheckOutSuccess, Path.GetFileName(path),
                        MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
                }
                catch (SoapHandlerException shex)
                {
                    showApiErrorMessageBox(shex, LocaleStrings.Instance.StringCheckOutError, Path.GetFileName(path));
                }
                catch (AggregateException fex)
                {
                    // Unwraps SOAP faults into a warning box; any other fault is thrown again and
                    // logged by the outer catch with the path.
                    fex.Handle(_ex => _ex is SoapHandlerException sh &&
                        showApiErrorMessageBox(sh, LocaleStrings.Instance.StringCheckOutError, Path.GetFileName(path)));
                }
            }
            catch (Exception ex)
            {
                Logger.LogE("path: ", ex, oPath);
            }
            finally
            {
                this.checkOutThread = null;
                this.checkOutThreadPath = null;
            }
        }

        /// <summary>
        /// Answers WM_ES_FILE_CHECKED_OUT with a code: 3 while a check-out worker runs, 4 while an
        /// undo worker runs, and otherwise a value from the downloads record of relPath. A running
        /// worker on any file takes priority over the record.
        /// </summary>
        private int GetFileCheckedOut(string relPath)
        {
            var result = 0;
            var cot = checkOutThreadPath ?? "";
            var uot = undoCheckOutThreadPath ?? "";
            if (!string.IsNullOrEmpty(cot))
            {
                result = 3;
            }
            else if (!string.IsNullOrEmpty(uot))
            {
                result = 4;
            }
            else
            {
                var f = DownloadsDb.FindOneFileByName(relPath);
                // From the record: 2 when CheckedOutBy is set and CheckedOutLock is true, 1 when
                // CheckedOutBy is set and the lock is false, 0 when there is no record or no
                // owner.
                result = f != null && !string.IsNullOrEmpty(f.CheckedOutBy) ?
                    f.CheckedOutLock ? 2 : 1 : 0;
            }
            return result;
        }

        /// <summary>
        /// Payload is "operation;fullPath". Only the three conflict_keep* operations act, and only
        /// on paths under the root. For those, the conflict row is turned into a queue item for the
        /// upload queue service. It returns 0 in every case.
        /// </summary>
        private int ConflictResolve(string cpsData)
        {
            string[] datas = cpsData?.Split(new char[] { ';' });
            string operation = (datas != null && datas.Length > 0) ? datas[0] : "";
            // Joins everything after the first ';' back together, so a path containing ';' stays
            // whole: "conflict_keeplocal;C:\S\a;b.txt" gives the operation "conflict_keeplocal"
            // and the path "C:\S\a;b.txt".
            string filePath = (datas != null && datas.Length > 1) ? String.Join(";", datas.Skip(1)) : "";

            var rootPath = _commonService.RootPath;
            // A path outside the root, or an empty one when there is no ';', does nothing.
            if (filePath.StartsWith(rootPath))
            {
                var rPath = filePath.Substring(rootPath.Length);
                var downloadsDb = DownloadsDb;
                var file = downloadsDb.FindOneConflictFileByName(rPath);
                Files candidateFile = null;
                // Each option copies the conflict record and marks it as a user action with its
                // own queue action: keep the server copy downloads, keep local uploads, and keep
                // both uses the executed-conflict action.
                if (operation == "conflict_keepserver")
                {
                    candidateFile = new Files(file)
                    {
                        Action = (int)QueueProcessAction.DOWNLOAD,
                        FileAction = QueueFileAction.DOWNLOAD_CONFLICT,
                        EventSource = (int)FileEventSourceType.USER_ACTION
                    };
                }
                else if (operation == "conflict_keeplocal")
                {
                    candidateFile = new Files(file)
                    {
                        Action = (int)QueueProcessAction.UPLOAD,
                        FileAction = QueueFileAction.UPLOAD_CONFLICT,
                        EventSource = (int)FileEventSourceType.USER_ACTION
                    };
                }
                else if (operation == "conflict_keepboth")
                {
                    candidateFile = new Files(file)
                    {
                        Action = (int)QueueProcessAction.UPLOADAREXECUTED,
                        FileAction = QueueFileAction.AREAEXECUTED_CONFLICT,
                        EventSource = (int)FileEventSourceType.USER_ACTION
                    };
                }
                if (candidateFile != null)
                {
                    // Removing the conflict row tells the conflict count (ConflictFileHandler);
                    // the sync's queue then downloads the server copy or uploads the local one
                    // (it has no task for keep both, whose entry it logs and drops).
                    downloadsDb.RemoveConflictFile(candidateFile.Name);
                    _uploadQueueService.EnqueueUploadItems(new List<ESFiles> { candidateFile }, rootPath);
                }
            }
            return 0;
        }

        /// <summary>
        /// Receives a root-relative path. It sends ShowFileVersionsMessage only when the path maps
        /// to a configured site and has a downloads record; an unsynced file gets an information
        /// box instead.
        /// </summary>
        private int OpenVersions(string relPath)
        {
            Logger.Info("WM_ES_OPEN_VERSIONS: Path - {0}", relPath);
            if (!string.IsNullOrEmpty(relPath))
            {
                var site = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(relPath);
                if (site != null)
                {
                    // The empty-path test repeats the outer check; only the database lookup can
                    // fail at this point.
                    if (string.IsNullOrEmpty(relPath) || !DownloadsDb.ExistsFile(relPath))
                    {
                        MessageBoxEs.Show(LocaleStrings.Instance.StringShareFileNotSynced, MessageBoxIcon.Information ,
                            MessageBoxOptions.DefaultDesktopOnly);
                        Logger.Warn("WM_ES_OPEN_VERSIONS: File not found on storage - {0}", relPath);
                    }
                    else
                    {
                        var serverPath = site.GetServerPath(relPath);

                        _messenger.Send(new ShowFileVersionsMessage
                        {
                            Storage = site,
                            FileUrl = serverPath
                        });
                    }

                }

            }
            return 0;
        }

        /// <summary>
        /// Payload is a ';'-separated list of full paths. Every path must have a downloads record,
        /// or a warning is shown and nothing is shared. When all are synced, one ShareFileMessage
        /// carries each file's URL, size and modify time.
        /// </summary>
        private int ShareFile(string cpsData)
        {
            if (!string.IsNullOrEmpty(cpsData))
            {
                var path2shareArr = cpsData.Split(';');
                var notSyncedPaths = new List<string>();
                var filesInfo = new List<ShareFileInfo>();
                string filesToShare = "";
                var rootPath = _commonService.RootPath;
                // Ensures a trailing separator so the relative path begins after it: root
                // "C:\Sync" and "C:\Sync\Site\a.docx" give "Site\a.docx".
                if (!rootPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    rootPath += Path.DirectorySeparatorChar;
                }
                var downloadsDb = DownloadsDb;
                foreach (var fullPath in path2shareArr)
                {
                    // A path no longer than the root, the root itself included, gets no relative
                    // path and is counted as not synced.
                    var path = fullPath.Length > rootPath.Length ? fullPath.Substring(rootPath.Length) : null;
                    var storageName = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(path)?.Name;
                    var storage = SettingsBase<Configuration>.Instance.GetSiteByName(storageName);
                    ESFiles localFile = null;
                    if (path != null)
                    {
                        localFile = downloadsDb.FindOneFileByName(path);
                    }

                    if (localFile == null)
                    {
                        notSyncedPaths.Add(fullPath);
                    }
                    else
                    {
                        // Prefers the URL stored with the file record and falls back to the one
                        // computed from the site configuration.
                        var fileUrl = !string.IsNullOrEmpty(localFile.FileURL) ? 
                            localFile.FileURL :
                            SettingsBase<Configuration>.Instance.GetSiteByRelativePath(path).GetServerPath(path);

                        // A stored URL that begins with the storage URL plus its separator ("\"
                        // for CIFS storages, "/" for others) is replaced by the computed server
                        // path, so files on the configured storage are always shared by their
                        // computed URL.
                        if(fileUrl.StartsWith(storage.Url + (storage.StorageType.ToString() == "CIFS" ? "\\" : "/"), StringComparison.CurrentCultureIgnoreCase))
                        {
                            fileUrl = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(path).GetServerPath(path);
                        }

                        // A missing or zero server modify time is replaced by the Unix timestamp
                        // of 1 January 2000.
                        var modifyTime = localFile.ServerLMT > 0 ? localFile.ServerLMT 
                            : DateTimeUtil.DateTimeToUnixTimestamp(new DateTime(2000, 1, 1));

                        this.LogI("FileUrl to share: " + fileUrl);

                        filesInfo.Add(new ShareFileInfo
                        {
                            DocumentUrl = fileUrl,
                            FileSize = localFile.ServerSize,
                            LastModifiedUnixTime = modifyTime
                        });
                        filesToShare += path + ";";
                    }
                }

                var isSuccess = true;
                // Any single unsynced path cancels the whole batch.
                if (notSyncedPaths.Count > 0)
                {
                    isSuccess = false;
                    MessageBoxEs.Show(LocaleStrings.Instance.StringShareFileNotSynced,
                                      System.Windows.Forms.MessageBoxIcon.Warning);
                }

                if (isSuccess)
                {
                    _messenger.Send(new ShareFileMessage { FilesToShare = filesInfo });
                }
            }
            return 0;
        }

        /// <summary>
        /// Payload is an ExplorerDataItem XML whose Files are junction paths. Each one must lie
        /// under the root but not be the root itself; its watchers are removed before the directory
        /// entry is deleted.
        /// </summary>
        private int RemoveSymLink(string cpsData)
        {
            var item = XmlUtil.DeserializeFromXml<ExplorerDataItem>(cpsData);

            foreach (var path in item.Files)
            {
                EnsurePathUnderRoot(path, false);
                RemoveWatchersForSymlink(path);
                // Pauses half a second after removing the watchers and before the delete, once per
                // path.
                Thread.Sleep(500);
                // Non-recursive delete; for a junction this removes the link entry. The first
                // failing path throws, so later paths are left alone and the caller gets -1.
                Directory.Delete(path);
            }
            return 0;
        }

        /// <summary>
        /// Creates junctions inside a root folder that point at the given source folders. Returns 0
        /// when all are created, 1 when the rename prompt ends the loop, and 2 when a junction
        /// cannot be created. Junctions made before a break stay in place.
        /// </summary>
        private int CreateSymLink(string cpsData)
        {
            int result = 0;

            var item = XmlUtil.DeserializeFromXml<ExplorerDataItem>(cpsData); // in this field passed parent folder path
            var lastPath = item.Extra;
            var files = item.Files;
            var currentDirPath = Path.Combine(_commonService.RootPath, lastPath);
            EnsurePathUnderRoot(currentDirPath, true);
            if (!Directory.Exists(currentDirPath))
            {
                Directory.CreateDirectory(currentDirPath);
            }
            var currentDirFilesName = new List<string>();
            // Lowercases the names of the existing folders and files so the clash check below
            // ignores case.
            currentDirFilesName.AddRange(Directory.GetDirectories(currentDirPath).ToList().ConvertAll<string>(d => Path.GetFileName(d).ToLower()));
            currentDirFilesName.AddRange(Directory.GetFiles(currentDirPath).ToList().ConvertAll<string>(f => Path.GetFileName(f).ToLower()));

            var downloadsDb = DownloadsDb; 
            foreach (var path in files)
            {
                var fileName = Path.GetFileName(path);
                var newFileName = fileName;
                var newFilePath = currentDirPath + "\\" + newFileName;
                // A clash opens the rename prompt. The name typed replaces the source folder's
                // name; it is not checked against existing names again.
                if (currentDirFilesName.Contains(fileName.ToLower()))
                {
                    PromptWindow promptWindow = new PromptWindow();
                    PromptWindowViewModel vm = promptWindow.ViewModel;
                    vm.Title = MessageBoxEs.Title;
                    vm.Message = LocaleStrings.Instance.StringRenameFolder;
                    // A dialog result of true stops the loop with result 1; any other result
                    // continues with the prompt's text as the name.
                    bool? promptResult = promptWindow.ShowDialog();
                    if (promptResult == true)
                    {
                        result = 1;
                        break;
                    }
                    newFileName = vm.Text;
                    newFilePath = currentDirPath + "\\" + newFileName;
                }
                // Checks the final target path, renamed or not, so a typed name cannot place the
                // junction outside the root.
                EnsurePathUnderRoot(newFilePath, false);
                // Relative path of the new folder, used to resolve its site and server URL.
                var newPath = lastPath + "\\" + newFileName;
                var serverPath = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(newPath).GetServerPath(newPath);
                // Records the new folder as synced and just added, so GetOverlayStatus reports it
                // as NotSynced until that flag is cleared.
                downloadsDb.AddSyncOptions(new SyncOptions
                {
                    FileUrl = serverPath,
                    IsFolder = true,
                    IsJustAddedToSync = true,
                    IsSynced = true
                });

                // The sync option is already stored when the junction is attempted; on failure the
                // loop stops with 2.
                if (!WinApiProvider.CreateJunction(newFilePath, path, true))
                {
                    result = 2;
                    break;
                }
                CreateWatchersForSymlink(newFilePath);
            }
            return result;
        }

        /// <summary>
        /// Payload is an ExplorerDataItem XML: Extra is the target folder relative to the root and
        /// Files are source paths. The folder is created if missing, and each file is copied into
        /// it under its own name.
        /// </summary>
        private int AddFileToSync(string cpsData)
        {
            var item = XmlUtil.DeserializeFromXml<ExplorerDataItem>(cpsData);
            var lastPath = item.Extra;
            var files = item.Files;
            var currentDirPath = Path.Combine(_commonService.RootPath, lastPath);
            EnsurePathUnderRoot(currentDirPath, true);
            if (!Directory.Exists(currentDirPath))
            {
                Directory.CreateDirectory(currentDirPath);
            }

            foreach (var path in files)
            {
                // Overwrite is true, so a file of the same name in the target is replaced. A
                // failed copy throws, stops the loop and makes the caller return -1.
                File.Copy(path, currentDirPath + "\\" + Path.GetFileName(path), true);
            }
            return 0;
        }

        /// <summary>
        /// Throws UnauthorizedAccessException unless the path resolves inside the sync root.
        /// Relative paths are joined to the root and absolute paths are checked as given. The
        /// separator appended to the root rejects siblings such as "C:\SyncOther" for root
        /// "C:\Sync", and "..\x" resolves outside the root and is rejected.
        /// </summary>
        private void EnsurePathUnderRoot(string path, bool allowRoot)
        {
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Resolves the root to a full path without a trailing separator, so the comparisons
            // below work whether or not RootPath ends in one.
            var rootPath = Path.GetFullPath(Path.Combine(_commonService.RootPath, ".")).TrimEnd(separators);
            var fullPath = Path.GetFullPath(Path.Combine(rootPath, path)).TrimEnd(separators);
            // The root itself counts as inside only when allowRoot is true; the comparison ignores
            // case, as Windows paths do.
            var isInside = fullPath.StartsWith(rootPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                || (allowRoot && fullPath.Equals(rootPath, StringComparison.OrdinalIgnoreCase));
            if (!isInside)
            {
                throw new UnauthorizedAccessException($"Path is outside the sync folder: {path}");
            }
        }

        /// <summary>
        /// Shared frame for every WM_COPYDATA command: reads the payload string, optionally strips
        /// the root prefix, runs the action and returns its int. Any exception is logged, reported
        /// through ProcessExceptionMessage and turned into -1, so a failure never escapes WndProc.
        /// </summary>
        private IntPtr WmCopyDataHandler(IntPtr lParam, bool isRequireRelPath, 
            Func<string, int> action, Func<string, Exception, string> getErrorMessage = null)
        {
            IntPtr retVal = IntPtr.Zero;
            var data = "";
            try
            {
                data = GetStringFromCDS(lParam);
                // Removes the root only when the payload starts with it exactly (case-sensitive);
                // other strings pass through unchanged.
                if (isRequireRelPath)
                {
                    var rootPath = _commonService.RootPath;
                    if (data.StartsWith(rootPath))
                    {
                        data = data.Substring(rootPath.Length);
                    }
                }
                // The int result goes back to the sending process as the return value of the send
                // call.
                retVal = (IntPtr)action(data);
            }
            catch (Exception ex)
            {
                // Uses the caller's error text when one is given, otherwise the handler method's
                // name, the payload and the exception text.
                var errorMessage = getErrorMessage?.Invoke(data, ex) ?? $"{action.Method.Name} for {data} error - {ex.Message}";
                Logger.Error(errorMessage);
                _messenger.Send(new ProcessExceptionMessage { Source = this, Exception = ex });
                retVal = (IntPtr)(-1);
            }
            return retVal;
        }

        /// <summary>
        /// Scans the file-activity queue for sync items. The file flags come from items whose
        /// relative path equals fileName, the folder flags from items below fileName + "\", and
        /// errorMessage from broken items that were not cancelled. When the handler is null, all
        /// flags stay false.
        /// </summary>
        protected void OverlayCheckFileOrFolderInUploadQueue(string fileName, out bool fileInSyncingQueue, 
            out bool fileInSyncingQueueWithError,
            out bool folderContainSyncingFile, 
            out bool folderContainSyncingFileWithError,
            out string errorMessage)
        {
            fileInSyncingQueue = false;
            fileInSyncingQueueWithError = false;
            folderContainSyncingFile = false;
            folderContainSyncingFileWithError = false;
            errorMessage = null;

            // The trailing backslash keeps "Docs" from matching an item under "Docs2".
            var fileNameWithSlash = fileName + @"\";
            if (_fileActivityHandler != null)
            {
                var queueItems = _fileActivityHandler.QueueItems;

                // Exact matches on the file itself, ignoring case; an item without a StorageItem
                // is skipped.
                var items = queueItems.Where(item => item.IsSyncAction && item.StorageItem != null &&
                    fileName.Equals(item.StorageItem.RelativePath, StringComparison.CurrentCultureIgnoreCase)).ToList();
                var queueOrInProgress = items.FirstOrDefault(fi => fi.IsQueue || fi.IsProgress);
                var itemWithError = items.FirstOrDefault(fi => fi.IsBroken && !fi.IsCancelled);
                fileInSyncingQueue = queueOrInProgress != null;
                fileInSyncingQueueWithError = itemWithError != null;
                if (fileInSyncingQueueWithError)
                {
                    errorMessage = itemWithError.ErrorMessage;
                }


                // Every item anywhere below the folder, at any depth.
                var allSubItems = queueItems.Where(item => item.IsSyncAction && item.StorageItem != null &&
                    item.StorageItem.RelativePath.StartsWith(fileNameWithSlash, 
                    StringComparison.CurrentCultureIgnoreCase)).ToList();
                var allSubItemsQueueOrInProgress = allSubItems.Where(item => item.IsQueue || item.IsProgress).ToList();
                var allSubItemsBrokenNotCanceled = allSubItems.Where(item => item.IsBroken && !item.IsCancelled).ToList();
                
                folderContainSyncingFile = allSubItemsQueueOrInProgress.Count() > 0;
                folderContainSyncingFileWithError = allSubItemsBrokenNotCanceled.Count() > 0;
                if(folderContainSyncingFileWithError)
                {
                    // Groups the folder's errors by message and prefixes a count to repeated ones:
                    // three "Access denied" and one "Timeout" give "(3) Access denied\nTimeout".
                    // The folder text replaces any message taken from the file itself.
                    var details = allSubItemsBrokenNotCanceled.GroupBy(item => item.ErrorMessage)
                        .Select(item => (item.Count() > 1 ? $"({item.Count()}) " : "") + item.Key);
                    // More than ten distinct messages are cut to the first ten followed by "...".
                    if(details.Count() > 10)
                    {
                        details = details.Take(10).Union(new[] { "..." });
                    }
                    errorMessage = string.Join("\n", details);
                }
            }
        }

        /// <summary>
        /// Works out the overlay badge for a full path. The first match wins, in this order:
        /// conflict, queue error, queued or in progress, record or descendant error, checked out,
        /// and the sync-option state. Paths outside a storage, or with no database context, stay
        /// NotSynced. Exceptions are logged and the status reached so far is returned.
        /// </summary>
        public OverlayStatus GetOverlayStatus(string path, bool thisFileOnly, out string errorMessage)
        {
            errorMessage = null;
            OverlayStatus result = OverlayStatus.NotSynced;
            try
            {
                var rootPath = _commonService.RootPath;
                // The root itself and paths outside it get NotSynced with no database access.
                if (path.Equals(rootPath) || !path.StartsWith(rootPath))
                {
                    return result;
                }
                var fileName = path.Remove(0, rootPath.Length);

                var hasConflictFile = false;
                var hasLocalFile = false;
                var fileInSync = false;
                var fileInSyncingQueue = false;
                var fileInSyncingQueueWithError = false;
                var folderContainSyncingFile = false;
                var folderContainSyncingFileWithError = false;
                // The relative path must be a storage name or begin with a storage name followed
                // by "\"; isStorage marks the storage's top folder.
                var isStorage = SettingsBase<Configuration>.Instance.Storages.Exists(s => s.Name == fileName);
                if(!isStorage && 
                    !(SettingsBase<Configuration>.Instance.Storages.Exists(s => fileName.StartsWith(s.Name + "\\"))))
                {
                    return result;
                }

                // Gets the context for the calling thread's id instead of the DownloadsDb
                // property; overlay queries may come from threads other than the window's.
                var threadId = Thread.CurrentThread.ManagedThreadId;
                var downloadsDb = _dbContextHelper.GetDbContext<DownloadsDbContext>(threadId);
                if (downloadsDb == null)
                {
                    return result;
                }
                try
                {
                    // A conflict on the file wins over everything else. Without thisFileOnly, a
                    // conflict anywhere below the folder counts too.
                    hasConflictFile = downloadsDb.ExistsConflictFile(fileName);
                    if (!hasConflictFile && !thisFileOnly)
                    {
                        hasConflictFile = downloadsDb.ExistsConflictFilesStartsWith(fileName + @"\");
                    }
                    if (hasConflictFile)
                    {
                        result = OverlayStatus.Conflict;
                    }
                    else
                    {
                        // No downloads record means hasLocalFile is false and the queue scan is
                        // skipped.
                        var afile = downloadsDb.FindOneFileByName(fileName);
                        fileInSync = afile != null;
                        hasLocalFile = fileInSync;
                        string queueErrorMessage = null;
                        if (hasLocalFile)
                        {
                            OverlayCheckFileOrFolderInUploadQueue(fileName,
                                out fileInSyncingQueue, out fileInSyncingQueueWithError,
                                out folderContainSyncingFile, out folderContainSyncingFileWithError,
                                out queueErrorMessage);
                        }
                        // A broken queue item on the file or below the folder gives Error with the
                        // queue's message.
                        if (folderContainSyncingFileWithError || fileInSyncingQueueWithError)
                        {
                            result = OverlayStatus.Error;
                            errorMessage = queueErrorMessage;
                        }
                        else
                        {
                            // Also counts a queued item matched by full local path, which can
                            // catch items the relative-path scan missed.
                            fileInSyncingQueue = fileInSyncingQueue || IsFileInQueue(path);

                            if(folderContainSyncingFile || fileInSyncingQueue)
                            {
                                result = OverlayStatus.Processing;
                            }
                            else if (hasLocalFile)
                            {
                                // An error stored on the file's own record comes first; for a
                                // storage or folder, the first descendant record with an error is
                                // used instead.
                                var hasSyncError = afile?.Error == true && !string.IsNullOrEmpty(afile?.ErrorMessage);
                                if (hasSyncError)
                                {
                                    errorMessage = afile.ErrorMessage;
                                }
                                else if (isStorage || afile.IsFolder)
                                {
                                    var errorFile = downloadsDb.FindAllFilesStartsWith(fileName + @"\")
                                        .Find(f => f.Error && !string.IsNullOrEmpty(f.ErrorMessage));
                                    if (errorFile != null)
                                    {
                                        hasSyncError = true;
                                        errorMessage = errorFile.ErrorMessage;
                                    }
                                }
                                if(hasSyncError)
                                {
                                    result = OverlayStatus.Error;
                                }
                                else if (!isStorage && !string.IsNullOrEmpty(afile.CheckedOutBy))
                                {
                                    // A set CheckedOutBy gives CheckedOutByMe when the lock flag
                                    // is true and CheckedOut otherwise; storages never show a
                                    // check-out badge.
                                    result = afile.CheckedOutLock ? OverlayStatus.CheckedOutByMe
                                        : OverlayStatus.CheckedOut;
                                }
                                else if (hasLocalFile)
                                {
                                    // Looks up the sync option by server URL with one trailing
                                    // site separator removed, so "…/Docs/" and "…/Docs" match the
                                    // same entry.
                                    var currentStorage = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(fileName);

                                    var serverPath = currentStorage.GetServerPath(fileName);
                                    if (currentStorage != null && serverPath.EndsWith(currentStorage.PathSeparator))
                                    {
                                        serverPath = serverPath.Substring(0, serverPath.Length - currentStorage.PathSeparator.Length);
                                    }

                                    var isNotSynced = false;
                                    var hasJustAdded = false;
                                    if (!string.IsNullOrEmpty(serverPath))
                                    {
                                        // isNotSynced is true when the option has IsSynced set and
                                        // IsJustAddedToSync clear; hasJustAdded is true when both
                                        // are set.
                                        var syncOp = downloadsDb.FindOneSyncOptionsIsSyncedByUrl(serverPath, true);
                                        isNotSynced = syncOp.IsSynced && !syncOp.IsJustAddedToSync;

                                        if(!isNotSynced)
                                        {
                                            hasJustAdded = syncOp.IsSynced && syncOp.IsJustAddedToSync; 
                                        }
                                    }
                                    // Repeats the queue scan before showing Green, so an error
                                    // that appears in the meantime still gives Error.
                                    if(isNotSynced)
                                    {
                                        OverlayCheckFileOrFolderInUploadQueue(fileName,
                                            out fileInSyncingQueue, out fileInSyncingQueueWithError,
                                            out folderContainSyncingFile, out folderContainSyncingFileWithError,
                                            out queueErrorMessage);
                                        if (fileInSyncingQueueWithError || folderContainSyncingFileWithError)
                                        {
                                            result = OverlayStatus.Error;
                                            errorMessage = queueErrorMessage;
                                        }
                                        else
                                        {
                                            result = OverlayStatus.Green;
                                        }
                                    }
                                    else if(hasJustAdded)
                                    {
                                        // A just-added entry stays NotSynced; when neither flag
                                        // applies, result also stays at its NotSynced default.
                                        result = OverlayStatus.NotSynced;
                                    }
                                }
                            }
                            else
                            {
                                // No local record and no queue activity: only the sync-option
                                // entry can change the badge here.
                                var currentStorage = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(fileName);

                                var serverPath = currentStorage.GetServerPath(fileName);
                                if (currentStorage != null && serverPath.EndsWith(currentStorage.PathSeparator))
                                {
                                    serverPath = serverPath.Substring(0, serverPath.Length - currentStorage.PathSeparator.Length);
                                }

                                var isSynced = false;
                                var isJustAdded = false;
                                if (!string.IsNullOrEmpty(serverPath))
                                {
                                    var syncOp = downloadsDb.FindOneSyncOptionsIsSyncedByUrl(serverPath, true);
                                    Logger.Debug("syncOp: IsSynced - {0}, IsMatched - {1}, FileUrl - {2}",
                                        syncOp.IsSynced, syncOp.IsMatched, syncOp.FileUrl);
                                    // Green needs the option's FileUrl to equal the trimmed server
                                    // path exactly, and IsJustAddedToSync must be clear.
                                    isSynced = syncOp.IsSynced && syncOp.FileUrl == serverPath && !syncOp.IsJustAddedToSync;
                                    // A just-added entry counts only for non-folder options; the
                                    // result is NotSynced either way, which matches the default.
                                    if (!isSynced && !syncOp.IsFolder && syncOp.IsJustAddedToSync)
                                    {
                                        isJustAdded = syncOp.IsSynced && syncOp.IsJustAddedToSync;
                                    }
                                }
                                if(isSynced)
                                {
                                    result = OverlayStatus.Green;
                                }
                                else if(isJustAdded)
                                {
                                    result = OverlayStatus.NotSynced;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Drops the local reference only; the context stays with the helper for this
                    // thread.
                    downloadsDb = null;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged as warnings and reported through ProcessExceptionMessage; the
                // badge falls back to whatever result held when the exception was thrown.
                Logger.Warn(ex);
                _messenger.Send(new ProcessExceptionMessage { Source = this, Exception = ex });
            }
            return result;

        }

        /// <summary>
        /// Answers by writing into the message object, which the sender reads after Send returns,
        /// because MVVM Light delivers to recipients synchronously.
        /// </summary>
        private void GetOverlayStatusMessageHandler(GetOverlayStatusMessage message)
        {
            string errorMessage;
            message.OverlayStatus = GetOverlayStatus(message.LocalPath, message.IsThisFileOnly, out errorMessage);
            message.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Forwards to the watcher service so the new junction's contents are watched;
        /// CreateSymLink calls it only after the junction exists.
        /// </summary>
        protected void CreateWatchersForSymlink(string path)
        {
            _fileSystemWatcher.CreateWatchersForSymlink(path);
        }

        protected void RemoveWatchersForSymlink(string path)
        {
            _fileSystemWatcher.RemoveWatchersForSymlink(path);
        }

        /// <summary>
        /// True only when an item whose LocalPath equals fullPath exactly (case-sensitive) is still
        /// waiting in the queue; items in progress do not count.
        /// </summary>
        protected bool IsFileInQueue(string fullPath)
        {
            return _fileActivityHandler.QueueItems.FirstOrDefault(item => (item.LocalPath?.Equals(fullPath) ?? false) 
                && item.IsQueue) != null;
    
        }

        /// <summary>
        /// Reads the COPYDATASTRUCT that lParam points to, using WinForms Message.GetLParam to
        /// marshal it into the managed struct.
        /// </summary>
        private static CopyDataStruct GetCDSFromMessage(IntPtr lParam)
        {
            CopyDataStruct cds = new CopyDataStruct();
            Type t = cds.GetType();
            System.Windows.Forms.Message m = new System.Windows.Forms.Message();
            m.LParam = lParam;
            cds = (CopyDataStruct)m.GetLParam(t);
            return cds;
        }
        /// <summary>
        /// Returns the payload from the struct's lpData field, which the struct definition already
        /// marshals as a string.
        /// </summary>
        private static string GetStringFromCDS(IntPtr lParam)
        {
            var cds = GetCDSFromMessage(lParam);
            return cds.lpData;
        }

    }
}
