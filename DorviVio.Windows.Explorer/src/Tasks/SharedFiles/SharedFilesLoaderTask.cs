/*
 * Base for shared-files loaders: each subclass loads the items under a path in a share and builds
 * the top-level folder tree for the view.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;

namespace DorviVio.Windows.Explorer.Tasks.SharedFiles;

public abstract class SharedFilesLoaderTask
{
    public abstract Task<List<SharedFileItem>> LoadFilesForPath(SharedFilesPath path);

    public abstract Task<SharedFolderItem> LoadTopLevelFolders(CreateShareWindowState viewModel);
}
