/*
 * Opens a local file in Excel through COM automation, or finds it in an Excel that is already
 * running, and ties the task to Excel's main window. RunAssociateAppAndCatchWindow attaches to a
 * running Excel or starts one, opens the workbook at LocalPath and then shows Excel.
 * DetectOpenedWindow looks for an open workbook whose full name matches LocalPath. Both paths go
 * through InitWindowOpenDocument, which stores the window as the only FileWindowOptions entry,
 * watches for its destruction and subscribes to an ExcelSaveHandler whose save-as event reports
 * new names under RootPath to ProcessDocumentRename. InvokeCompleted detaches that handler before
 * the base completion runs.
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
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Messaging;
using Application=Microsoft.Office.Interop.Excel.Application;
using Autofac;
using DorviVio.Windows.Sync.Messages.FileSystemWatcher;

namespace DorviVio.Windows.Explorer.Tasks.FileOpen
{
    public class MsExcelOpenTask : FileOpenTask
    {
        private const string APPLICATION_ID = "Excel.Application";
        private Application _application;
        private Workbook _workbook;
        private ExcelSaveHandler _saveAsHelper;

        /// <summary>
        /// Wraps the inherited FileWindowOptions dictionary as one value: the getter returns the
        /// first entry, or null when it is empty. The setter clears the dictionary first, so Add
        /// cannot hit a duplicate key and exactly one window is held.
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

        public MsExcelOpenTask(StorageItem storageItem, string localPath, FileActivityItemParameters parameters, IApplication application, IFileActivityHandler fileActivityHandler, IOpenedFilesHandler openedFilesHandler, IDbContextHelper dbContextHelper, CommonService commonService, SyncCommonService syncCommonService, ShellHookWindowHandler shellHookWindowHandler, WinEventHookHandler winEventHookHandler, IMessenger messenger, ILifetimeScope resolver) : base(storageItem, localPath, parameters, application, fileActivityHandler, openedFilesHandler, dbContextHelper, commonService, syncCommonService, shellHookWindowHandler, winEventHookHandler, messenger, resolver)
        {
            // Adds this COM error code to the inherited errorsForShowUser list.
            errorsForShowUser.Add(-2147021893);
        }

        /// <summary>
        /// Unsubscribes from the save handler first, so no rename is reported once the task has
        /// completed. Any exception is logged, so base.InvokeCompleted still runs.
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

        private void SaveAsHelper_AfterSaveAsEvent(string fullName)
        {
            // A new name is reported only if it is non-empty, differs from LocalPath ignoring
            // case, and starts with RootPath followed by exactly one separator. The separator
            // keeps a sibling folder such as C:\SyncOther from matching root C:\Sync.
            if (!string.IsNullOrEmpty(fullName) && !fullName.Equals(LocalPath, StringComparison.CurrentCultureIgnoreCase)
                && fullName.StartsWith(RootPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar, StringComparison.CurrentCultureIgnoreCase))
            {
                // Only paths under RootPath are reported. For example, with root C:\Sync and
                // C:\Sync\x.xlsx the relative path is \x.xlsx.
                var relativePath = fullName.Substring(RootPath.Length);
                // Finds the storage site setting for the relative path, which
                // ProcessDocumentRename receives along with the new file name and the full path.
                var storageSetting = SettingsBase<Configuration>.Instance.GetSiteByRelativePath(relativePath);
                ProcessDocumentRename(System.IO.Path.GetFileName(fullName), fullName, relativePath, storageSetting);
            }
        }

        protected override void DetectOpenedWindow(OpenedFile openedFile)
        {
            try
            {
                // GetActiveObject throws when no Excel instance is running. The catch logs this
                // and leaves no window registered.
                _application = Marshal.GetActiveObject(APPLICATION_ID) as Application;
                var openWorkbook = _application.Workbooks;
                // Excel's COM collections are 1-based, so the loop runs from 1 to Count inclusive.
                for (var i = 1; i <= openWorkbook.Count; i++)
                {
                    Workbook workbook = openWorkbook[i];
                    // The first workbook whose path matches ignoring case wins. If none matches,
                    // _workbook and FileWindowOptions stay unchanged.
                    if (workbook.FullName.Equals(LocalPath, StringComparison.CurrentCultureIgnoreCase))
                    {
                        _workbook = workbook;
                        InitWindowOpenDocument(_workbook); 
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void InitWindowOpenDocument(Workbook workbook)
        {
            // Hwnd belongs to the Excel application window, not to the workbook, so every workbook
            // in the same Excel instance yields the same handle.
            var hWnd = new IntPtr(workbook.Application.Hwnd);
            FileWindowOption = new OpenedFileWindowOptions()
            {
                Handle = hWnd,
                DocumentNameRegexType = DocumentNameRegexType.Unknown,
                ProcessId = 0
            };

            AddWindowDestroyedHandler(FileWindowOption.Handle);
            // The save handler is built from the workbook's full name at this moment and is bound
            // to the shared Excel instance.
            _saveAsHelper = new ExcelSaveHandler(_application, workbook.FullName);
            _saveAsHelper.AfterSaveAsEvent += SaveAsHelper_AfterSaveAsEvent;
        }

       

        protected override async Task RunAssociateAppAndCatchWindow()
        {
            try
            {
                try
                {
                    // Reuses a running Excel when there is one. Otherwise the ProgID creates a new
                    // instance.
                    _application = Marshal.GetActiveObject(APPLICATION_ID) as Application;
                }
                catch
                {
                    Type type = Type.GetTypeFromProgID(APPLICATION_ID);
                    _application = Activator.CreateInstance(type) as Application;
                }


                // Type.Missing is passed for every optional argument of Workbooks.Open, so Excel's
                // own defaults apply.
                _workbook = _application.Workbooks.Open(LocalPath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                InitWindowOpenDocument(_workbook);

                // Visibility is set last, after the window has been registered. Excel created
                // through Activator starts hidden.
                _application.Visible = true;
            }
            catch (Exception ex)
            {
                // Errors are logged and passed to ShowCOMException rather than rethrown, so
                // callers awaiting this task do not see them.
                Logger.Error(ex);
                ShowCOMException(ex);

            }

        }

        protected override void FileCreatedMessageHandler(FileCreatedMessage message)
        {

        }

        /// <summary>
        /// Always returns false. The method has no await, so it completes synchronously.
        /// </summary>
        protected override async Task<bool> DocumentWindowRenamed(IntPtr hWnd, OpenedFileWindowOptions windowOptions, string fwFullName)
        {
            return false;
        }

        /// <summary>
        /// Excel counts as installed when a key named by the ProgID exists under HKEY_CLASSES_ROOT.
        /// </summary>
        public override bool CheckApplicationInstalled()
        {
            using var key = Registry.ClassesRoot.OpenSubKey(APPLICATION_ID);
            return key != null;
        }
    }
}
