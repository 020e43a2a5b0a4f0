/*
 * Picks the loader that fills a shared-files view for a given mode, giving each loader only the
 * API client it needs. The share modes (shared out, pending approval, shared in and shared) each
 * get a SharedInOutLoaderTask that carries the mode. Upload requests get the file request loader,
 * and managed folders get the managed-folders loader.
 */
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;

namespace DorviVio.Windows.Explorer.Tasks.SharedFiles;

public class SharedFilesLoaderFactory
{
    #region Private members    

    private IShareApi _shareApi;

    private IManageApi _manageApi;

    private IFileRequestApi _fileRequestApi;

    #endregion Private members

    #region Constructor

    public SharedFilesLoaderFactory(IShareApi shareApi, IManageApi manageApi, IFileRequestApi fileRequestApi)
    {
        this._shareApi = shareApi;
        this._manageApi = manageApi;
        this._fileRequestApi = fileRequestApi;
    }

    /// <summary>
    /// Returns null for any mode the switch does not list, so callers must check the result before
    /// they use it.
    /// </summary>
    public SharedFilesLoaderTask GetSharedFilesLoader(SharedFilesMode mode)
    {
        SharedFilesLoaderTask task = null;

        switch (mode)
        {
            case SharedFilesMode.SharedOut:
            case SharedFilesMode.ShareApprovalPending:
                task = new SharedInOutLoaderTask(mode, _shareApi);
                break;

            case SharedFilesMode.SharedIn:
                task = new SharedInOutLoaderTask(mode, _shareApi);
                break;

            case SharedFilesMode.Shared:
                task = new SharedInOutLoaderTask(mode, _shareApi);
                break;

            case SharedFilesMode.UploadRequests:
                task = new UploadRequestsLoaderTask(_fileRequestApi);
                break;

            case SharedFilesMode.ManagedFolders:
                task = new ManagedFoldersLoaderTask(mode, _manageApi);
                break;
        }

        return task;
    }

    #endregion Constructor
}
