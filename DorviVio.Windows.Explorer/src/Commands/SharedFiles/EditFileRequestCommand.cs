/*
 * Starts the file-request flow for a shared entry, chosen by Mode. In RevokeFR mode it asks for
 * confirmation, then runs the revoke through a new CreateFileRequestWindowState's own command
 * without showing any window. In other modes it opens a CreateFileRequestWindow for the entry and
 * copies Mode onto its view model. The APIs and providers given at construction are passed
 * unchanged to whichever of these it creates. Mode is settable, so one instance can be switched
 * between executions.
 */
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateFileRequest;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using System;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.SharedFiles
{
    public class EditFileRequestCommand : ICommand
    {
        private IView view;
        private IFileRequestApi _fileRequestApi;
        private IDriveFilesApi _driveFilesApi;
        private DorviVio.Windows.Common.Interfaces.ILoginStatusProvider _loginStatusProvider;
        private DorviVio.Windows.Common.IApiVersionProvider _apiVersionProvider;
        public CreateShareWindowMode Mode { get; set; }
        public EditFileRequestCommand(IView view, CreateShareWindowMode mode, IFileRequestApi fileRequestApi, IDriveFilesApi driveFilesApi, DorviVio.Windows.Common.Interfaces.ILoginStatusProvider loginStatusProvider, DorviVio.Windows.Common.IApiVersionProvider apiVersionProvider)
        {
            this.view = view;
            _fileRequestApi = fileRequestApi;
            _driveFilesApi = driveFilesApi;
            _loginStatusProvider = loginStatusProvider;
            _apiVersionProvider = apiVersionProvider;
            Mode = mode;
        }

        /// <summary>
        /// Never raised, and CanExecute always returns true, so bound controls stay enabled.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            SharedFileItem item = parameter as SharedFileItem;
            SharedFolderItem sharedFolderItem = parameter as SharedFolderItem;
            // Each of the three casts is null unless the parameter is of that type; storageItem
            // only supplies the Root for the window.
            StorageItem storageItem = (StorageItem)(parameter as StorageItem);
            if (Mode == CreateShareWindowMode.RevokeFR)
            {
                MessageBoxResult result = view.ShowMessageBox(LocaleStrings.Instance.StringConfirmRevokeFR, "Confirm revoke",
                    MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.OK);

                // Any answer other than OK, including closing the box, stops before any request
                // state is created.
                if (result != MessageBoxResult.OK) { return; }
                // If the parameter is not a SharedFileItem, the revoke still runs, with a null
                // title.
                CreateFileRequestWindowState createFileRequestWindowState = new CreateFileRequestWindowState(view, item?.FileTitle, _fileRequestApi, _driveFilesApi, _loginStatusProvider, _apiVersionProvider);
                createFileRequestWindowState.Mode = CreateShareWindowMode.RevokeFR;
                // The state object is passed as its own command parameter.
                createFileRequestWindowState.CreateFileRequestCommand.Execute(createFileRequestWindowState);
            }
            else
            {
                // Edit needs a shared file or folder entry; other modes open the window even for a
                // null parameter, with null title and root.
                if (Mode == CreateShareWindowMode.Edit && item == null && sharedFolderItem == null)
                {
                    return;
                }

                DorviVio.Windows.Explorer.Windows.CreateFileRequestWindow window = new CreateFileRequestWindow(item?.FileTitle, storageItem?.Root, _fileRequestApi, _driveFilesApi, _loginStatusProvider, _apiVersionProvider);
                CreateFileRequestWindowState state = window.FrViewModel;
                // If the window has no view model, Mode is not applied, but the window is still
                // shown.
                if (state != null)
                {
                    state.Mode = Mode;

                    state.Files = null;
                }

                // Show is non-modal, so Execute returns while the window is still open.
                window.Show();
            }
        }
    }
}
