/*
 * Opens an Outlook item file through COM automation and ties the task to the window that shows it.
 * RunAssociateAppAndCatchWindow attaches to a running Outlook or starts one, opens the file with
 * Session.OpenSharedItem, displays it and then registers its window. DetectOpenedWindow, for an
 * Outlook that is already running, creates a mail item from the file as a template instead.
 * InitWindowOpenDocument finds the window handle by the caption of Outlook's active window and
 * stores it as the only FileWindowOptions entry. It also watches for the window's destruction and
 * creates an OutlookSaveHandler without subscribing to any event. InvokeCompleted cleans up the
 * handler and releases the mail item.
 */
using System;
using System.Linq;
using System.Reflection;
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
using GalsaRio.Log;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Messaging;
using Autofac;
using DorviVio.Windows.Sync.Messages.FileSystemWatcher;

namespace DorviVio.Windows.Explorer.Tasks.FileOpen
{
    public class MsOutlookOpenTask : FileOpenTask
    {
        private const string APPLICATION_ID = "Outlook.Application";
        private Microsoft.Office.Interop.Outlook.Application _application;
        private MailItem _mailItem;
        private OutlookSaveHandler _saveAsHelper;

        /// <summary>
        /// Keeps FileWindowOptions to at most one entry keyed by window handle. The getter yields
        /// null when it is empty.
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

        public MsOutlookOpenTask(StorageItem storageItem, string localPath, FileActivityItemParameters parameters, IApplication application, IFileActivityHandler fileActivityHandler, IOpenedFilesHandler openedFilesHandler, IDbContextHelper dbContextHelper, CommonService commonService, SyncCommonService syncCommonService, ShellHookWindowHandler shellHookWindowHandler, WinEventHookHandler winEventHookHandler, IMessenger messenger, ILifetimeScope resolver) : base(storageItem, localPath, parameters, application, fileActivityHandler, openedFilesHandler, dbContextHelper, commonService, syncCommonService, shellHookWindowHandler, winEventHookHandler, messenger, resolver)
        {
        }

        protected override void InvokeCompleted()
        {
            try
            {
                _saveAsHelper?.Cleanup();
                // Releases the item's runtime callable wrapper completely, so _mailItem must not
                // be used after this point. Failures are logged and base completion still runs.
                Marshal.FinalReleaseComObject(_mailItem);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
            }

            base.InvokeCompleted();
        }

        protected override void DetectOpenedWindow(OpenedFile openedFile)
        {
            try
            {
                _application = Marshal.GetActiveObject(APPLICATION_ID) as Microsoft.Office.Interop.Outlook.Application;
                // The `as` cast gives null for an item that is not a MailItem. The next call then
                // throws, and the catch logs the exception.
                _mailItem = _application.CreateItemFromTemplate(openedFile.LocalPath) as MailItem;
                InitWindowOpenDocument(_mailItem);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void InitWindowOpenDocument(MailItem mailItem)
        {
            // The handle depends on whichever Outlook window is active at this moment.
            var hWnd = GetWindowHandle(mailItem);
            FileWindowOption = new OpenedFileWindowOptions()
            {
                Handle = hWnd,
                DocumentNameRegexType = DocumentNameRegexType.Unknown,
                ProcessId = 0
            };

            AddWindowDestroyedHandler(FileWindowOption.Handle);
            // The save handler receives LocalPath rather than a name read from the item.
            _saveAsHelper = new OutlookSaveHandler(_application, LocalPath);
        }

        /// <summary>
        /// ActiveWindow returns either an explorer or an inspector, so its caption is read
        /// late-bound by GetOfficeWin32Window.
        /// </summary>
        public IntPtr GetWindowHandle(MailItem mailItem)
        {
            var windowObject = mailItem.Application.ActiveWindow();
            return GetOfficeWin32Window(windowObject);
        }

        protected override async Task RunAssociateAppAndCatchWindow()
        {
            try
            {
                try
                {
                    // Reuses a running Outlook when there is one. Otherwise the ProgID creates a
                    // new instance.
                    _application = Marshal.GetActiveObject(APPLICATION_ID) as Microsoft.Office.Interop.Outlook.Application;
                }
                catch
                {
                    Type type = Type.GetTypeFromProgID(APPLICATION_ID);
                    _application = Activator.CreateInstance(type) as Microsoft.Office.Interop.Outlook.Application;
                }

                // Open the selected file.
                _mailItem = (MailItem)_application.Session.OpenSharedItem((LocalPath));
                // The item is displayed before InitWindowOpenDocument, so that its window exists
                // and is active when the handle is looked up by caption.
                _mailItem.Display();

                InitWindowOpenDocument(_mailItem);
            }
            catch (System.Exception ex)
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
        /// Outlook counts as installed when the ProgID key exists under HKEY_CLASSES_ROOT.
        /// </summary>
        public override bool CheckApplicationInstalled()
        {
            using var key = Registry.ClassesRoot.OpenSubKey(APPLICATION_ID);
            return key != null;
        }

        #region [  Private static  ]


        /// <summary>
        /// Reads the Caption property through reflection because the window object is typed only as
        /// object.
        /// </summary>
        private static IntPtr GetOfficeWin32Window(object windowObject)
        {
            IntPtr window;
            string caption = windowObject.GetType().InvokeMember(
              "Caption",
              BindingFlags.GetProperty,
              null,
              windowObject,
              null).ToString();

            // FindWindow needs an exact match on both class name and caption. It returns
            // IntPtr.Zero when no top-level window matches, and that value is then registered as
            // the handle.
            window = WinApiProvider.FindWindow("rctrl_renwnd32\0", caption);
            return window;
        }

        #endregion
    }
}
