/*
 * A view model for a window that lists the stored versions of one file and offers restore,
 * download and preview of a chosen version. The constructor stores the file, wires the three
 * commands to this instance and starts loading, and LoadVersions then rebuilds Versions from the
 * versions API result. GetVersionInfo finds the storage settings that hold the file, fetches and
 * sorts its versions, and on failure or an empty result shows a message and sets CloseTrigger.
 * IsLoading is a shared counter, so overlapping operations keep the view busy until each one has
 * ended.
 */
using Autofac;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Commands.FileVersions;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.FileVersions
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class FileVersionsWindowState : IWaitableViewModel, ICancelableViewModel
    {
        private static Logger Logger = LogManager.GetCurrentClassLogger();
        private IFileVersionsApi _fileVersions;

        public string FileName { get; set; }

        private static string sStringFileVersionsWindowTitle => Application.Current.Resources["StringFileVersionsWindowTitle"] as string;

        public string WindowTitle { get; set; }

        /// <summary>
        /// Counts operations in progress; IsLoading is true while the count is above zero.
        /// </summary>
        int loadingCounter = 0;
        public bool IsLoading
        {
            get
            {
                return loadingCounter > 0;
            }
            // Each true increments and each false decrements through Interlocked, so two
            // overlapping loads stay busy until both set false. The change is signalled by hand
            // because the getter reads a plain field.
            set
            {
                if (value)
                {
                    Interlocked.Increment(ref loadingCounter);
                }
                else
                {
                    Interlocked.Decrement(ref loadingCounter);
                }

                NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(IsLoading));
            }
        }
        public bool IsNotLoading => !IsLoading;

        /// <summary>
        /// Another name for the same counter, so setting it moves IsLoading too.
        /// </summary>
        public bool IsLoadingFiles { get => IsLoading; set => IsLoading = value; }

        public bool IsCheckedOut => FileItem?.IsCheckedOut ?? false;

        public bool IsCheckedOutByMe => FileItem?.IsCheckedOutByMe ?? false;

        public bool IsAllowDownload => _parent?.IsAllowDownload ?? false;

        /// <summary>
        /// A null file, root or storage info gives false, just as a false IsCanWrite does.
        /// </summary>
        public bool IsAllowRestore =>
            FileItem?.Root?.StorageInfo?.IsCanWrite == true;

        public bool IsAllowPreview => (FileItem as FileItem)?.ViewSupportStatus == DorviVio.Windows.Common.EsStorage.ViewSupportStatus.Supported;

        public FileVersionsSortMode VersionsSortMode { get; set; }

        public ObservableCollection<VersionItem> Versions { get; set; }

        public ICommand RestoreVersionCommand { get; private set; }

        public ICommand DownloadVersionCommand { get; private set; }

        public ICommand PreviewVersionCommand { get; private set; }

        public IView View { get; set; }

        private IMainWindowState _parent;

        private StorageItem fileItem;
        public StorageItem FileItem
        {
            get => fileItem;
            // Setting the file also refreshes FileName and the formatted window title, with an
            // empty name when the file or its title is null.
            private set
            {
                fileItem = value;
                FileName = fileItem?.Title ?? "";
                WindowTitle = string.Format(sStringFileVersionsWindowTitle, FileName);
            }
        }

        public bool CloseTrigger { get; set; }

        public FileVersionsWindowState(
                ILifetimeScope resolver,
                IFileVersionsApi fileVersions, IView view, IMainWindowState parent, StorageItem fileItem)
        {
            _fileVersions = fileVersions;

            View = view;
            _parent = parent;
            // Set before the commands are resolved, because each command receives this instance.
            FileItem = fileItem;

            Versions = new ObservableCollection<VersionItem>();
            VersionsSortMode = new FileVersionsSortMode();

            // Autofac passes this object as the constructor argument of the matching type.
            RestoreVersionCommand = resolver.Resolve<RestoreVersionCommand>(
                new TypedParameter(typeof(FileVersionsWindowState), this));
            DownloadVersionCommand = resolver.Resolve<DownloadVersionCommand>(
                new TypedParameter(typeof(IWaitableViewModel), this));
            // The same command type as download, given the Preview activity action as well.
            PreviewVersionCommand = resolver.Resolve<DownloadVersionCommand>(
                new TypedParameter(typeof(IWaitableViewModel), this), new TypedParameter(typeof(FileActivityAction), FileActivityAction.Preview));

            // Called last, so View, Versions and the commands exist before loading can show a
            // message box. Initialize is async void, so the constructor returns before the
            // versions arrive.
            Initialize();
        }


        public async void Initialize()
        {
            FileName = FileItem?.Title ?? "";
            WindowTitle = string.Format(sStringFileVersionsWindowTitle, FileName);
            
            await LoadVersions();
        }

        public async Task LoadVersions()
        {
            try
            {
                // A null result means GetVersionInfo has already reported the problem or the file
                // was null.
                IEnumerable<StorageVersionInfoExtended> svi = await GetVersionInfo();
                if (svi == null)
                {
                    return;
                }

                // A new collection is assigned rather than cleared, so bindings see a changed
                // Versions property.
                Versions = new ObservableCollection<VersionItem>();
                foreach (var vi in svi)
                {
                    AddVersion(vi);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
                View.ShowMessageBox(ex.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private async Task<IEnumerable<StorageVersionInfoExtended>> GetVersionInfo()
        {
            Versions = new ObservableCollection<VersionItem>();

            if (FileItem == null)
            {
                return null;
            }

            var config = Common.Config.Configuration.Instance;

            var rootItem = FileItem.Root;

            // Uses the storage whose name matches the root's title, or, without a root, the first
            // storage whose URL prefixes the file URL, ignoring case.
            Common.Config.StorageSettings ss = rootItem != null ?
                    config.Storages.Find(s => s.Name == rootItem.Title) :
                    config.Storages.Find(s => FileItem.FileUrl.StartsWith(s.Url, StringComparison.InvariantCultureIgnoreCase))
                    ;


            IEnumerable<StorageVersionInfoExtended> svi = null;
            string errorMessage = null;
            try
            {
                svi = (await _fileVersions.GetVersions(ss.Name, FileItem.FileUrl)).Result;
            }
            catch (SoapHandlerException ex)
            {
                errorMessage = ex.Message;
            }
            catch (AggregateException ex)
            {
                // Handle marks only SoapHandlerException inner errors as handled and keeps their
                // message; any other inner exception is thrown again in a new AggregateException.
                ex.Handle(_ex =>
                {
                    if (_ex is SoapHandlerException)
                    {
                        return (errorMessage = _ex.Message) != null;
                    }

                    return false;
                });
            }

            // An error message or a null list shows the error and sets CloseTrigger so the window
            // can close.
            if (!string.IsNullOrEmpty(errorMessage) || svi == null)
            {
                Logger.Warn("Error loading versions:\n {0}", errorMessage);
                View.ShowMessageBox(errorMessage, MessageBoxButton.OK, MessageBoxImage.Hand);
                CloseTrigger = true;
                return null;
            }

            // An empty list is treated as the storage not supporting versions.
            if (svi.Count() == 0)
            {
                View.ShowMessageBox(Common.LocaleStrings.Instance.VersionsNotSupported, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                CloseTrigger = true;
                return null;
            }

            // Newest first by parsed version, so "10", "9", "1.5" sort as 10.0, 9.0, 1.5. Text
            // that does not parse gives a null key, which sorts below every parsed key. Ties fall
            // back to the raw string, also descending.
            svi = svi.OrderByDescending(v => ParseVersionKey(v.Version)).ThenByDescending(v => v.Version);
            return svi;
        }

        /// <summary>
        /// The version number as a System.Version, so "10" sorts above "9"; a bare number gets a
        /// minor part, and text that is no version gives null.
        /// </summary>
        private static System.Version ParseVersionKey(string version)
        {
            System.Version parsed;
            // "3" fails the first parse and succeeds as "3.0"; "2.0.1" parses directly.
            if (System.Version.TryParse(version, out parsed) || System.Version.TryParse(version + ".0", out parsed))
            {
                return parsed;
            }

            return null;
        }

        private void AddVersion(StorageVersionInfoExtended vi)
        {
            // Each row keeps a reference to the file, so the commands can act on it.
            Versions.Add(new VersionItem
            {
                VersionNo = vi.Version,
                Uploaded = vi.Created,
                Modified = vi.Modified,
                ModifiedBy = vi.Owner,
                Size = vi.Size,
                Comments = vi.Notes,
                File = FileItem
            });

        }

        /// <summary>
        /// Maps a grid column's sort member to a sort mode. An empty or unknown member leaves the
        /// mode unchanged, but the direction is always stored, even when it is null.
        /// </summary>
        public void SortingModeChangedCallback(string sortMemberPath, ListSortDirection? sortDirection)
        {
            if (!string.IsNullOrEmpty(sortMemberPath))
            {
                if ("VersionNo".Equals(sortMemberPath))
                {
                    VersionsSortMode.Type = FileVersionsSortModeType.ByVersion;
                }
                else if ("Uploaded".Equals(sortMemberPath))
                {
                    VersionsSortMode.Type = FileVersionsSortModeType.ByUploaded;
                }
                else if ("Modified".Equals(sortMemberPath))
                {
                    VersionsSortMode.Type = FileVersionsSortModeType.ByModified;
                }
                else if ("ModifiedBy".Equals(sortMemberPath))
                {
                    VersionsSortMode.Type = FileVersionsSortModeType.ByOwner;
                }
                else if ("Size".Equals(sortMemberPath))
                {
                    VersionsSortMode.Type = FileVersionsSortModeType.BySize;
                }
            }

            VersionsSortMode.SortDirection = sortDirection;
        }

        /// <summary>
        /// This window can always be cancelled.
        /// </summary>
        public bool IsCanCancel()
        {
            return true;
        }
    }
}
