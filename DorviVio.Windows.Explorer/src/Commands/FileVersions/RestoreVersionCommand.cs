using NLog;
using System;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using System.Threading.Tasks;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Utils;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data.Entity;
using DorviVio.Windows.LocalStore;
using FileItem = DorviVio.Windows.LocalStore.FileSyncRecord;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;

namespace DorviVio.Windows.Explorer.Commands.FileVersions
{
    /// <summary>
    /// Restores an earlier version on the server and reloads the version list.
    /// </summary>
    public class RestoreVersionCommand : WaitableViewModelCommand
    {
        private IDriveFilesApi _driveFilesApi;
        private IFileVersionsApi _fileVersionsApi;
        private IDbContextHelper _dbContextHelper;
        private FileVersionsWindowState viewModel;
        public RestoreVersionCommand(IDriveFilesApi driveFilesApi, IFileVersionsApi fileVersionsApi, IDbContextHelper dbContextHelper, FileVersionsWindowState window) : base(window)
        {
            _driveFilesApi = driveFilesApi;
            _fileVersionsApi = fileVersionsApi;
            _dbContextHelper = dbContextHelper;
            this.viewModel = window;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            VersionItem item = parameter as VersionItem;
            
            string _title = $"{item.File?.Title} - {LocaleStrings.Instance.StringLabelRestoreVersion}";

            YesNoSoapResult result = null;
            try
            {
                // The version is switched on the server through the versions API, on the drive the
                // view model read the versions from (the storage named by the file's root). Which
                // service answers (the REST versions API or the SOAP storage service) is
                // SoapManager's choice; the drive files API resolves to the same handler type.
                result = await _fileVersionsApi.RestoreVersion(item.File?.Root?.Title, item.File?.FileUrl, item.VersionNo);

                // A failed result is raised as a fault so the catch below reports it like any
                // other error.
                if (!result.IsSuccess) throw new SoapHandlerException(_title, result);

                // The local store keeps no per-version records (FileSyncHistory holds file
                // activities only), so nothing local moves; the list is reloaded to show the
                // restored version as the latest one.
                await viewModel.LoadVersions();
            }
            catch (Exception _ex)
            {
                // Any failure, including from the refresh, is shown to the user rather than
                // rethrown.
                View.ShowMessageBox(ExceptionUtil.GetExceptionMessage(_ex) ?? LocaleStrings.Instance.StringErrorRestoreVersion, MessageBoxEs.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        private static Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
