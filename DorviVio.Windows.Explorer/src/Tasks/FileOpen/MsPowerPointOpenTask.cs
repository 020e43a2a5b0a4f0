/*
 * Opens a local file in PowerPoint through COM automation, or finds it in a PowerPoint that is
 * already running, and ties the task to PowerPoint's main window. RunAssociateAppAndCatchWindow
 * attaches to or starts PowerPoint, opens the presentation with a window and then shows the
 * application. DetectOpenedWindow looks for an open presentation whose full name matches
 * LocalPath. Both paths go through InitWindowOpenDocument, which stores the window as the only
 * FileWindowOptions entry, watches for its destruction and subscribes to a PowerPointSaveHandler.
 * That handler's save-as event reports new names under RootPath to ProcessDocumentRename, and
 * InvokeCompleted detaches it before base completion.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Helpers.FileOpen;
using DorviVio.Windows.Explorer.Tasks.Models;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Messaging;
using Application=Microsoft.Office.Interop.PowerPoint.Application;
using Autofac;
using DorviVio.Windows.Sync.Messages.FileSystemWatcher;

namespace DorviVio.Windows.Explorer.Tasks.FileOpen
{
    public class MsPowerPointOpenTask : FileOpenTask
    {
        private const string APPLICATION_ID = "PowerPoint.Application";
        private Application _application;
        private Presentation _presentation;
        private PowerPointSaveHandler _saveAsHelper;

        /// <summary>
        /// Holds at most one window entry: the setter clears the dictionary before adding, and the
        /// getter returns null when it is empty.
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

        public MsPowerPointOpenTask(StorageItem storageItem, string localPath, FileActivityItemParameters parameters, IApplication application, IFileActivityHandler fileActivityHandler, IOpenedFilesHandler openedFilesHandler, IDbContextHelper dbContextHelper, CommonService commonService, SyncCommonService syncCommonService, ShellHookWindowHandler shellHookWindowHandler, WinEventHookHandler winEventHookHandler, IMessenger messenger, ILifetimeScope resolver) : base(storageItem, localPath, parameters, application, fileActivityHandler, openedFilesHandler, dbContextHelper, commonService, syncCommonService, shellHookWindowHandler, winEventHookHandler, messenger, resolver)
        {
            // Adds this COM error code to the inherited errorsForShowUser list.
            errorsForShowUser.Add(-2147467259);
        }

        /// <summary>
        /// Unsubscribes before cleanup so that no rename is reported after completion. Exceptions
        /// are logged, so base.InvokeCompleted always runs.
        /// </summary>
        protected override void InvokeCompleted()
        {
            try
            {
                _saveAsHelper.AfterSaveAsEvent -= SaveAsHelper_AfterSaveAsEvent;
                _saveAsHelper?.Cleanup();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            base.InvokeCompleted();
        }

        private void InitWindowOpenDocument(Presentation presentation)
        {
            // HWND is the PowerPoint application window, so every presentation in one instance
            // maps to the same handle.
            var hWnd = new IntPtr(presentation.Application.HWND);
            FileWindowOption = new OpenedFileWindowOptions()
            {
                Handle = hWnd,
                DocumentNameRegexType = DocumentNameRegexType.Unknown,
                ProcessId = 0
            };

            AddWindowDestroyedHandler(FileWindowOption.Handle);
            // The save handler is built from the presentation's full name as it is now.
            _saveAsHelper = new PowerPointSaveHandler(_application, presentation.FullName);
            _saveAsHelper.AfterSaveAsEvent += SaveAsHelper_AfterSaveAsEvent;
        }

        private void SaveAsHelper_AfterSaveAsEvent(string fullName)
        {
            // A new name is reported only if it is non-empty, differs from LocalPath ignoring
            // case, and begins with RootPath as a plain case-insensitive string prefix.
            if (!string.IsNullOrEmpty(fullName) && !fullName.Equals(LocalPath, StringComparison.CurrentCultureIgnoreCase)
                && fullName.StartsWith(RootPath, StringComparison.CurrentCultureIgnoreCase))
            {
                // Only a new path under RootPath is reported. For example, with root C:\Sync and
                // C:\Sync\a\b.pptx the relative path is \a\b.pptx.
                var relativePath = fullName.Substring(RootPath.Length);
                // Looks up the storage site for the relative path and hands it to
                // ProcessDocumentRename with the file name and the full path.
                var storageSetting = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(relativePath);
                ProcessDocumentRename(System.IO.Path.GetFileName(fullName), fullName, relativePath, storageSetting);
            }
        }

        protected override void DetectOpenedWindow(OpenedFile openedFile)
        {
            try
            {
                // GetActiveObject throws when PowerPoint is not running. The exception is logged
                // and no window is registered.
                _application = Marshal.GetActiveObject(APPLICATION_ID) as Application;
                var openPresentation = _application.Presentations;
                // The Presentations collection is 1-based, so the loop runs from 1 to Count
                // inclusive.
                for (var i = 1; i <= openPresentation.Count; i++)
                {
                    var presentation = openPresentation[i];
                    // Stops at the first presentation whose path matches ignoring case. With no
                    // match, the task state is left as it was.
                    if (presentation.FullName.Equals(LocalPath, StringComparison.CurrentCultureIgnoreCase))
                    {
                        _presentation = presentation;
                        InitWindowOpenDocument(_presentation);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        protected override async Task RunAssociateAppAndCatchWindow()
        {
            try
            {
                try
                {
                    // Reuses a running PowerPoint when possible. Otherwise the ProgID creates one.
                    _application = Marshal.GetActiveObject(APPLICATION_ID) as Application;
                }
                catch
                {
                    Type type = Type.GetTypeFromProgID(APPLICATION_ID);
                    _application = Activator.CreateInstance(type) as Application;
                }


                // The arguments open the file as not read-only and not untitled, and with a
                // document window, so the window exists when InitWindowOpenDocument reads the
                // handle.
                _presentation = _application.Presentations.Open(LocalPath, Microsoft.Office.Core.MsoTriState.msoFalse,
                    Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue);
                InitWindowOpenDocument(_presentation);

                // Makes the application visible only after the window has been registered.
                _application.Visible = Microsoft.Office.Core.MsoTriState.msoTrue;
            }
            catch (Exception ex)
            {
                // Errors are logged and shown through ShowCOMException, not rethrown.
                Logger.Error(ex);
                ShowCOMException(ex);

            }

        }

        protected override void FileCreatedMessageHandler(FileCreatedMessage message)
        {

        }

        /// <summary>
        /// Always returns false and completes synchronously, because the method has no await.
        /// </summary>
        protected override async Task<bool> DocumentWindowRenamed(IntPtr hWnd, OpenedFileWindowOptions windowOptions, string fwFullName)
        {
            return false;
        }

        /// <summary>
        /// PowerPoint counts as installed when its ProgID key exists under HKEY_CLASSES_ROOT.
        /// </summary>
        public override bool CheckApplicationInstalled()
        {
            using var key = Registry.ClassesRoot.OpenSubKey(APPLICATION_ID);
            return key != null;
        }
    }
}
