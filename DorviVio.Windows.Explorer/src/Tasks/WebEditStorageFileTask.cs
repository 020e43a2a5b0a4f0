/*
 * Downloads a storage file into a temporary View folder so it can be opened for editing in the web
 * editor. It reuses the open-file download flow but names EditStorageFile.ashx as the remote
 * handler and forces a single-part download. After a completed download that left a non-empty
 * local file, it puts the item back to Processing. It then sends an update that shows the item as
 * checked out by the current user. GetDownloadInfo and DoDownload must agree on the local path:
 * the first stores it on the item, and the second deletes and checks the file there.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Common;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using System.IO;
using Autofac;

namespace DorviVio.Windows.Explorer.Tasks;

public class WebEditStorageFileTask : OpenStorageFileTask
{
    private static Logger Logger = LogManager.GetCurrentClassLogger();

    protected override string RemoteHandlerName => REMOTE_HANDLER_NAME;

    private const string WEB_EDIT_HANDLER_NAME = "EditStorageFile.ashx";

    /// <summary>
    /// An instance field set from the constant; RemoteHandlerName returns it, so the base class
    /// uses the web edit handler.
    /// </summary>
    private string REMOTE_HANDLER_NAME = WEB_EDIT_HANDLER_NAME;

    private IMessenger _messenger;

    public WebEditStorageFileTask(FileActivityItem item, IOpenedFilesHandler openedFilesHandler, IDbContextHelper dbContextHelper, SyncCommonService syncCommonService, CommonService commonService, IMessenger messenger, ILifetimeScope resolver, SoapManager soapManager, IDriveFilesApi driveFilesApi) : base(item, openedFilesHandler, dbContextHelper, syncCommonService, commonService, resolver, soapManager, driveFilesApi)
    {
        // Replaces the base root with the system temp directory; GetDownloadInfo builds the local
        // path under it.
        this.rootPath = Path.GetTempPath();
        this._messenger = messenger;
        // The open that follows the download is a web edit: OpenedFilesHandler picks the web
        // editor by it, and the open checks nothing out for it.
        item.Parameters = new OpenFileParameters { IsWebEdit = true };
    }

    protected override void DoDownload(FileDownloadInfo fileInfo, ESFiles esFile)
    {
        // Removing an earlier copy first makes the existence and size checks below reflect this
        // download only.
        if (File.Exists(Item.LocalPath))
        {
            File.Delete(Item.LocalPath);
        }

        base.DoDownload(fileInfo, esFile);

        if (Item.Status==FileActivityStatus.Completed
            && File.Exists(Item.LocalPath)
            && new FileInfo(Item.LocalPath).Length>0)
        {
            // The status goes from Completed back to Processing, so this item does not end in
            // Completed when DoDownload returns.
            Item.Status = FileActivityStatus.Processing;
            // The message's callback marks the item as checked out by the signed-in user's full
            // name, clears CheckedOutLock and redraws the overlay icon.
            _messenger.Send(new UpdateStorageItemMessage(Item.StorageItem, (item) =>
              {
                  item.CheckOutBy = ShareSoapHandler.Instance.UserFullName;
                  item.CheckedOutLock = false;
                  item.UpdateOverlayIcon(false);
              }));
        }

    }

    protected override FileDownloadInfo GetDownloadInfo()
    {
        var fileInfo = base.GetDownloadInfo();

        fileInfo.IsForceSinglePart = true;
        // Keeps only the file name. A base path ending in report.docx becomes
        // <temp>\<AppName>\View\report.docx.
        fileInfo.LocalPath = Path.Combine(this.rootPath, GalsaRio.Common.Constants.AppName + "\\View", Path.GetFileName(fileInfo.LocalPath));
        // DoDownload deletes and checks Item.LocalPath, so the item must hold the same path the
        // download writes to.
        this.Item.LocalPath = fileInfo.LocalPath;

        return fileInfo;
    }

}
