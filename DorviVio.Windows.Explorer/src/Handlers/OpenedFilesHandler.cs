/*
 * Opens files in the editor that matches their extension and tracks each open task until it
 * completes. Editor task types are registered by FileTypeEditor name in a child lifetime scope,
 * and RunOpenFileTask resolves one by name, falling back to the Default editor when the matched
 * application is not installed. A started task is kept in a concurrent list and removed by its
 * Completed handler. On application exit every tracked task is cancelled, and IsExistsOpenedFile
 * checks paths against the tracked tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autofac;
using Autofac.Core;
using DorviVio.Windows.Explorer.Interfaces.Tasks.FileOpen;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel;
using System.IO;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Tasks.FileOpen;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using GalsaRio.Common.Collections;
using GalsaRio.Common.Messages;
using GalsaRio.Log;
namespace DorviVio.Windows.Explorer.Handlers
{
    public class OpenedFilesHandler : IOpenedFilesHandler
    {
        public IReadOnlyCollection<IFileOpenTask> OpenedItems => _openedFiles.ToReadOnlyCollection();
    
        private ConcurrentList<IFileOpenTask> _openedFiles = new ConcurrentList<IFileOpenTask>();
        private static IEnumerable<FileTypeIconInfo> sFileTypeIcons { get; set; }
        private ILifetimeScope _resolver;
        static OpenedFilesHandler()
        {
            // The as cast leaves this null if the FileTypeIcons resource is not a FileTypeIconInfo
            // array; the table is read once per process.
            sFileTypeIcons = Application.Current.Resources["FileTypeIcons"] as FileTypeIconInfo[];
        }
        public OpenedFilesHandler(IMessenger messenger, ILifetimeScope resolver)
        {
            // Each handler gets its own child scope, so the named registrations from
            // CreateIocContainer exist only here.
            _resolver = resolver.BeginLifetimeScope(CreateIocContainer);
            messenger.Register<ApplicationExitMessage>(this, ApplicationExitMessageHandler);
        }
        private void CreateIocContainer(ContainerBuilder builder)
        {
            // Each name is the string form of a FileTypeEditor value, matching the key that
            // CreateFileOpenTask passes to ResolveNamed.
            builder.RegisterType<MsWordOpenTask>()
                .Named<IFileOpenTask>(FileTypeEditor.Word.ToString());
            builder.RegisterType<MsExcelOpenTask>()
                .Named<IFileOpenTask>(FileTypeEditor.Excel.ToString());
            builder.RegisterType<MsPowerPointOpenTask>()
                .Named<IFileOpenTask>(FileTypeEditor.PowerPoint.ToString());
            builder.RegisterType<MsOutlookOpenTask>()
                .Named<IFileOpenTask>(FileTypeEditor.Outlook.ToString());
            builder.RegisterType<FileOpenTask>()
                .Named<IFileOpenTask>(FileTypeEditor.Default.ToString());
            builder.RegisterType<WebEditOpenTask>()
                .Named<IFileOpenTask>(FileTypeEditor.WebEdit.ToString());
        }
        private void ApplicationExitMessageHandler(ApplicationExitMessage message)
        {
            try
            {
                // Cancellation stops at the first exception, which is logged; tasks later in the
                // list are then not cancelled.
                foreach (var openedFilesItem in OpenedItems)
                {
                    openedFilesItem.Cancel();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
        public bool IsExistsOpenedFile(string fullName)
        {
            // A trailing backslash turns the path into a folder prefix: "C:\Docs" becomes
            // "C:\Docs\", which matches "C:\Docs\a.txt" but not "C:\Docs2\a.txt", while the Equals
            // test covers the exact file.
            var fullPathWithSlash = fullName;
            if(!fullPathWithSlash.EndsWith("\\"))
                fullPathWithSlash += "\\";

            return OpenedItems.Any(of => of.OpenedFileInfo.LocalPath.Equals(fullName, StringComparison.CurrentCultureIgnoreCase) ||
                    of.OpenedFileInfo.LocalPath.StartsWith(fullPathWithSlash, StringComparison.CurrentCultureIgnoreCase));
        }

        private void OpenedFilesItem_Completed(IFileOpenTask task)
        {
            Logger.Info("task: {0}", task);
            // Detaching the handler and removing the task means a completed task is no longer
            // reported by OpenedItems or cancelled on exit.
            task.Completed -= OpenedFilesItem_Completed;
            _openedFiles.Remove(task);
        }
        public void RunOpenFileTask(StorageItem storageItem, string localPath, FileActivityItemParameters parameters)
        {
            // Path.GetExtension returns only the last extension with its dot, so "report.docx"
            // gives "docx".
            var extension = Path.GetExtension(localPath)?.Replace(".", "");
            // Unknown or missing extensions fall back to the Default editor.
            var editor = sFileTypeIcons.FirstOrDefault(type => type.Extensions != null && type.Extensions.Contains(extension))?.Editor ?? FileTypeEditor.Default;
            // A web-edit request overrides the editor chosen by extension.
            if (((parameters as OpenFileParameters)?.IsWebEdit ?? false))
            {
                editor = FileTypeEditor.WebEdit;
            }
            var task = CreateFileOpenTask(editor, storageItem, localPath, parameters);
            // When the matched application is not installed, the first task is cancelled and the
            // file is opened with the Default editor instead.
            if (!task.CheckApplicationInstalled())
            {
                task.Cancel();
                task = CreateFileOpenTask(FileTypeEditor.Default, storageItem, localPath, parameters);
            }
            task.Completed += OpenedFilesItem_Completed;
            _openedFiles.Add(task);
            task.Run();
        }
        private IFileOpenTask CreateFileOpenTask(FileTypeEditor editor, StorageItem storageItem, string localPath, FileActivityItemParameters parameters)
        {
            // The typed parameters are matched by type, so the string argument passed is the local
            // path.
            return _resolver.ResolveNamed<IFileOpenTask>(editor.ToString(),
                new TypedParameter(typeof(StorageItem), storageItem),
                new TypedParameter(typeof(string), localPath),
                new TypedParameter(typeof(FileActivityItemParameters), parameters));
        }
    }
}
