using NLog;
using System;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using System.Threading.Tasks;
using DorviVio.Windows.Common.SoapResults;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data.Entity;
using DorviVio.Windows.LocalStore;
using FileItem = DorviVio.Windows.LocalStore.FileSyncRecord;

namespace DorviVio.Windows.Explorer.Commands.FileVersions
{
    /// <summary>
    /// Restores an earlier version on the server and, when it is the working version, moves the
    /// local file path onto the latest sync record.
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
            
            string _title = $"{item.Name} - {LocaleStrings.Instance.StringLabelRestoreVersion}";

            YesNoSoapResult result = null;
            try
            {
                // Files managed by the web use the versions API; all others go through the drive
                // files API.
                if (viewModel.IsFylManagedByWeb)
                {
                    result = await _fileVersionsApi.RestoreVersionAsync(item.FileUid, item.ItemId);
                }
                else
                {
                    result = await _driveFilesApi.RestoreVersionAsync(item.FileUid, item.ItemId);
                }

                // A failed result is raised as a fault so the catch below reports it like any
                // other error.
                if (!result.IsSuccess) throw new SoapFaultException(result.Err);
                if (item.ItemId.Equals(viewModel.WorkingVersion.ItemId))
                {
                    // Takes the newest selected latest-version record that finished without error
                    // or was cancelled.
                    var source = _dbContextHelper.DownloadsDb.FileSyncHistory.Where(
                        f => f.ItemId.Equals(viewModel.WorkingFileActivity.ItemId) && f.IsLatestVersion
                            &&  (f.ErrorCode == 0 || f.Cancelled)
                            && f.IsSelected
                            ).OrderByDescending(fi => fi.Id).FirstOrDefault();
                    if (null != source)
                    {
                        var dest = _dbContextHelper.DownloadsDb.FileSyncHistory.Where(f => f.ItemId.Equals(viewModel.WorkingFileActivity.ItemId) && f.Version.Equals(item.Version)).OrderByDescending(fi => fi.Id).FirstOrDefault();
                        if (null != dest)
                        {
                            // The path moves from the restored version's record to the latest
                            // record and is cleared on the old one, so only one record owns the
                            // local file; nothing is saved when both already match.
                            if (dest.LocalPath != source.LocalPath)
                            {
                                source.LocalPath = dest.LocalPath;
                                dest.LocalPath = null;
                                var x = await _dbContextHelper.DownloadsDb.SaveChangesAsync();                                
                            }
                        }
                    }
                    // After restoring the working version the file is neither a downgrade nor out
                    // of date.
                    viewModel.IsDowngrade = viewModel.IsOutOfDate = false;
                }

                await viewModel.RefreshAsync(viewModel.WorkingFileActivity);
            }
            catch (Exception _ex)
            {
                // Any failure, including from the refresh, is shown to the user rather than
                // rethrown.
                View.ShowMessageBox(_ex.GetExceptionMessage(LocaleStrings.Instance.StringErrorRestoreVersion), MessageBoxEs.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        private static Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
