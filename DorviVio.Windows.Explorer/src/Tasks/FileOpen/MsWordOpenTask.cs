/*
 * Opens a local file in Word over COM, attaching to a running Word instance or starting one, and
 * tracks the document's window for the base file-open task. Once the document opens, its window
 * handle becomes the only tracked window and a WordSaveHandler is subscribed; a Save As to a new
 * path under RootPath goes to the base rename processing. On completion the handler is detached
 * and cleaned up before base completion runs. File-created messages and window renames are
 * ignored.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Word;
using GalaSoft.MvvmLight.Messaging;
using Autofac;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.Sync.Messages.FileSystemWatcher;
using GalsaRio.Log;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Tasks.Models;
using GalsaRio.Common.Config;
using Exception = System.Exception;
using Task = System.Threading.Tasks.Task;
using System.Runtime.InteropServices;
using DorviVio.Windows.Explorer.Helpers.FileOpen;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using GalsaRio.Common.Utils;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Common;

namespace DorviVio.Windows.Explorer.Tasks.FileOpen
{
    public class MsWordOpenTask : FileOpenTask
    {
        private const string APPLICATION_ID = "Word.Application";
        private Microsoft.Office.Interop.Word.Application _application;
        private Document _document;
        private WordSaveHandler _saveAsHelper;

        /// <summary>
        /// The inherited FileWindowOptions map is keyed by window handle. Setting this property
        /// clears the map first, so it holds at most one entry; the getter returns the default
        /// value while the map is empty.
        /// </summary>
        private OpenedFileWindowOptions FileWindowOption
        {
            get => FileWindowOptions.Values.FirstOrDefault();
            set
            {
                FileWindowOptions.Clear();
                FileWindowOptions.Add(value.Handle, value);
            }
        }

        public MsWordOpenTask(StorageItem storageItem, string localPath, FileActivityItemParameters parameters,
            IApplication application, IFileActivityHandler fileActivityHandler, IOpenedFilesHandler openedFilesHandler,
            IDbContextHelper dbContextHelper, CommonService commonService, SyncCommonService syncCommonService, ShellHookWindowHandler shellHookWindowHandler, WinEventHookHandler winEventHookHandler,
            IMessenger messenger, ILifetimeScope resolver)
            : base(storageItem, localPath, parameters, application, fileActivityHandler, openedFilesHandler, dbContextHelper,
                commonService, syncCommonService, shellHookWindowHandler, winEventHookHandler, messenger, resolver)
        {
            // Adds this COM error code to the inherited errorsForShowUser collection.
            errorsForShowUser.Add(-2146821984);
        }

        protected override void InvokeCompleted()
        {
            try
            {
                // Detaches the handler before Cleanup so it cannot call back into this task. Any
                // exception is logged, so base completion still runs.
                _saveAsHelper.AfterSaveAsEvent -= SaveAsHelper_AfterSaveAsEvent;
                _saveAsHelper?.Cleanup();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            base.InvokeCompleted();
        }

        private void InitWindowOpenDocument(Document document)
        {
            // The handle comes from Word's active document window. ProcessId is left 0 and the
            // regex type Unknown, because the window is known directly rather than matched by
            // title.
            var hWnd = new IntPtr(document.ActiveWindow.Hwnd);
            FileWindowOption = new OpenedFileWindowOptions
            {
                Handle = hWnd,
                DocumentNameRegexType = DocumentNameRegexType.Unknown,
                ProcessId = 0,

            };
            AddWindowDestroyedHandler(FileWindowOption.Handle);
            _saveAsHelper = new WordSaveHandler(_application);
            _saveAsHelper.AfterSaveAsEvent += SaveAsHelper_AfterSaveAsEvent;
        }

        protected override async Task RunAssociateAppAndCatchWindow()
        {
            try
            {
                try
                {
                    // GetActiveObject attaches to a Word instance already registered as running
                    // and throws if there is none. The catch then starts a new instance from the
                    // same ProgID.
                    _application = Marshal.GetActiveObject(APPLICATION_ID) as Microsoft.Office.Interop.Word.Application;
                }
                catch
                {
                    var wordType = Type.GetTypeFromProgID(APPLICATION_ID);
                    _application = Activator.CreateInstance(wordType) as Microsoft.Office.Interop.Word.Application;
                }


                // Visible is set only after the document window is set up; an instance started
                // over COM stays hidden until then.
                _document = _application.Documents.Open(LocalPath);

                InitWindowOpenDocument(_document);
                _application.Visible = true;
            }
            catch (Exception ex)
            {
                // Failures such as Word not being installed or the file failing to open are logged
                // and shown through ShowCOMException; they are not rethrown to the caller.
                Logger.Error(ex);

                ShowCOMException(ex);
            }


        }

        private void SaveAsHelper_AfterSaveAsEvent(string fullName)
        {
            // A null or empty name, or one equal to LocalPath ignoring case, is not treated as a
            // move.
            if (!string.IsNullOrEmpty(fullName) && !fullName.Equals(LocalPath, StringComparison.CurrentCultureIgnoreCase))
            {
                // Only paths under RootPath are tracked; a Save As to a folder outside it is ignored.
                if (!fullName.StartsWith(RootPath, StringComparison.OrdinalIgnoreCase))
                    return;
                // Strips the RootPath prefix to get the relative path. RootPath C:\Root and
                // fullName C:\Root\SiteA\a.docx give \SiteA\a.docx, which is used to look up the
                // site.
                var relativePath = fullName.Substring(RootPath.Length);
                var site = Configuration.Instance.GetSiteByRelativePath(relativePath);
                ProcessDocumentRename(Path.GetFileName(fullName), fullName, relativePath, site);
            }
        }

        /// <summary>
        /// The override is empty, so the base handling of file-created messages does not run for
        /// this task.
        /// </summary>
        protected override void FileCreatedMessageHandler(FileCreatedMessage message)
        {
        }

        /// <summary>
        /// Always returns false, so a change of window title is never processed as a rename here; a
        /// Save As reaches the rename processing through the save handler instead.
        /// </summary>
        protected override async Task<bool> DocumentWindowRenamed(IntPtr hWnd, OpenedFileWindowOptions windowOptions, string fwFullName)
        {
            return false;
        }

        public override bool CheckApplicationInstalled()
        {
            // Word counts as installed when the Word.Application ProgID key exists under
            // HKEY_CLASSES_ROOT; the key is disposed right after the check.
            using (var registryKey = Registry.ClassesRoot.OpenSubKey(APPLICATION_ID))
                return registryKey != null;
        }
    }
}
