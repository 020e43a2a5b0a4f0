/*
 * Opens a location passed on the command line, either as a link that matches a URL pattern or as a
 * slash-separated breadcrumb path. A breadcrumb path is split into segments and resolved against
 * the root drives in FoldersTree. If no drive matches, the shared storages are refreshed once
 * before a second lookup. The remaining segments are then navigated under the matched drive, and a
 * message box is shown if the drive or path can't be found. IsLoadingFiles stays true for the
 * whole call.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GongSolutions.Wpf.DragDrop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IDropTarget, IMainWindowState, IIsOnlineProvider, ISortableViewModel, IWaitableFilesViewModel
    {
        public async void OpenBreadcrumbFromCommandLineAsync(string path)
        {
            try
            {
                // Reset in the finally block, so it also clears after the early returns for a link
                // or an empty path.
                IsLoadingFiles = true;

                if (Regex.Match(path, GalsaRio.Common.Constants.CMD_LINE_URL_REGEX_ESLINK).Success)
                {
                    StarEsLink(path);
                    return;
                }

                var driveNames = new List<string>();
                string[] pathParts;
                if (!string.IsNullOrEmpty(path))
                {
                    pathParts = path.Split('/');
                    string breadcrumbName = Breadcrumbs.Title;
                    // A leading segment equal to the localized product name or the breadcrumb
                    // title is a root prefix, not a drive, so it is left out of the drive
                    // candidates.
                    var hasMyStorageDriveInPath = pathParts[0]
                                                  .Equals(DorviVio.Windows.Common.LocaleStrings.Instance.DorviVio, StringComparison.CurrentCultureIgnoreCase) ||
                                                  pathParts[0].Equals(breadcrumbName, StringComparison.CurrentCultureIgnoreCase);

                    if (!hasMyStorageDriveInPath)
                    {
                        driveNames.Add(pathParts[0]);
                    }

                    if (pathParts.Length > 1)
                    {
                        driveNames.Add(pathParts[1]);
                    }


                    // Only reached when the path is the prefix alone, such as a single segment
                    // equal to the breadcrumb title.
                    if (driveNames.Count == 0)
                    {
                        return;
                    }

                    if (hasMyStorageDriveInPath)
                    {
                        // Drops the prefix so that pathParts[0] is the drive name.
                        pathParts = pathParts.Skip(1).ToArray();
                    }

                    var isDriveListPopulated = true;
                    RootItem rootItem = null;
                    var lookupCount = 0;

                    do
                    {
                        // The first candidate is tried first, and the second only when it has no
                        // match.
                        rootItem = FoldersTree.SingleOrDefault(r => r.Title.Equals(driveNames[0], StringComparison.CurrentCultureIgnoreCase));
                        if (rootItem == null && driveNames.Count > 1)
                        {
                            rootItem = FoldersTree.SingleOrDefault(r => r.Title.Equals(driveNames[1], StringComparison.CurrentCultureIgnoreCase));
                            if (rootItem != null)
                            {
                                // The drive was the second segment, so the first is dropped and
                                // pathParts[0] again holds the drive name.
                                pathParts = pathParts.Skip(1).ToArray();
                            }
                        }

                        if (rootItem == null && isDriveListPopulated)
                        {
                            // Clearing the flag limits the refresh to one, and the loop condition
                            // allows at most two lookups.
                            isDriveListPopulated = false;
                            await Task.Run(() => RefreshSharedStorages());
                            await Task.Delay(1000);
                        }

                    } while (rootItem == null && ++lookupCount < 2);

                    bool navigationResult = false;
                    string error = null;
                    if (rootItem != null)
                    {
                        // The drive segment is skipped. For "Drive/a/b" this gives "a/b", using
                        // the drive's separator or "/".
                        var filePath = string.Join(rootItem.StorageInfo?.PathSeparator ?? "/", pathParts.Skip(1));
                        navigationResult = await NavigateToFilePath(rootItem, filePath);
                        if (!navigationResult)
                        {
                            error = LocaleStrings.Instance.StringErrorPathNotFound;
                        }
                    }
                    else
                    {
                        error = LocaleStrings.Instance.StringErrorDriveNotFound;
                    }

                    // An error message is set only after a failed lookup or a failed navigation.
                    if (!navigationResult && !string.IsNullOrEmpty(error))
                    {
                        View.ShowMessageBox(error);
                    }
                }
            }
            finally
            {
                IsLoadingFiles = false;
            }
        }
    }
}
