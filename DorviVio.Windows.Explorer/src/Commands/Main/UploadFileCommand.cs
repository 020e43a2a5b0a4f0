/*
 * Lets the user pick one or more existing local files and upload them into the FolderItem passed
 * as the parameter. The upload helper is resolved once, in the constructor, bound to the owning
 * window's view. Picking files and awaiting the helper's upload task both happen in ExecuteAsync.
 */
using Autofac;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Services;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class UploadFileCommand : WaitableViewModelCommand
    {
        SyncCommonService _syncCommonService;
        UploadFileHelper _uploadFileHelper;

        public UploadFileCommand(IWaitableViewModel filesWindow, SyncCommonService syncCommonService, ILifetimeScope resolver)
            : base(filesWindow)
        {
            _syncCommonService = syncCommonService;
            // The helper gets this window's View as its IView, so its dialogs and messages belong
            // to that window.
            _uploadFileHelper = resolver.Resolve<UploadFileHelper>(new Autofac.TypedParameter(typeof(IView), filesWindow.View));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            // A parameter that is not a FolderItem makes the command do nothing.
            var driveItem = parameter as FolderItem;
            if (driveItem != null)
            {
                using (var dlg = new CommonOpenFileDialog("Select file(s) for upload"))
                {
                    dlg.IsFolderPicker = false;
                    // The dialog starts in the user's Documents folder, and EnsureFileExists
                    // rejects paths that do not exist.
                    dlg.DefaultDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    dlg.EnsureFileExists = true;
                    dlg.ShowPlacesList = true;
                    dlg.Multiselect = true;
                    // Cancelling the dialog uploads nothing.
                    if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
                    {
                        await _uploadFileHelper.CreateUploadFilesTask(driveItem, dlg.FileNames, false);
                    }
                }
            }
        }
        static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
