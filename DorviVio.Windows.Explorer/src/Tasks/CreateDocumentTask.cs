/*
 * Creates a new document on the server next to the item's parent folder and points the item at it,
 * for an item that is not a folder. It reads the optional creation parameters and calls the drive
 * files API, then copies the returned server path and file name onto the storage item. If the
 * downloads database reports the new URL as synced, it may add a sync option and switches the
 * item's action to Open. It then asks the current folder to refresh on the UI thread.
 */
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows.Threading;

namespace DorviVio.Windows.Explorer.Tasks;

public class CreateDocumentTask : FileActivityTask
{
    private readonly IDbContextHelper _dbContextHelper;
    private readonly IMessenger _messenger;
    private readonly Dispatcher _dispatcher;
    private readonly IDriveFilesApi _driveFilesApi;

    public CreateDocumentTask(FileActivityItem item, IDbContextHelper dbContextHelper, IMessenger messenger, Dispatcher dispatcher, IDriveFilesApi driveFilesApi) : base(item)
    {
        _dbContextHelper = dbContextHelper;
        _messenger = messenger;
        _dispatcher = dispatcher;
        _driveFilesApi = driveFilesApi;
    }

    protected override void Process()
    {
        // Folder items fall straight through: no document is created and no refresh is sent.
        if (!Item.StorageItem.IsFolder)
        {
            // An `as` cast, so parameters of any other type give null here, and the key, tags and
            // categories below are all passed to the API as null.
            var cdp = Item.Parameters as FileActivity.ViewModel.FileActivity.Parameters.CreateDocumentParameters;
            var key = cdp?.Key;
            var docTags = cdp?.DocTagsId;
            var clearCategories = cdp?.ClearCategoriesId;

            // The `?.` gives a null title when the root cast yields null.
            var rootTitle = ((FileActivity.ViewModel.Main.StorageItem)Item.StorageItem.Root)?.Title;
            var parentUrl = ((FileActivity.ViewModel.Main.StorageItem)Item.StorageItem.Parent).FileUrl;
            // `.Result` blocks this task's thread until the call finishes; a faulted call surfaces
            // as an AggregateException.
            var newDoc = _driveFilesApi.CreateDocument(rootTitle, parentUrl, key, docTags, clearCategories).Result;

            if (newDoc != null && !newDoc.IsSuccess) throw new Exception(newDoc.ErrorMessage);

            // The success result is expected to be a GetFileInfoSoapResult; any other type makes
            // this cast throw.
            var res = (GetFileInfoSoapResult)newDoc!;

            var downladsDb = _dbContextHelper.DownloadsDb();

            var newFileUrl = res.Result.ServerPath;

            // The item now carries the server's path and name, so later steps and the refreshed
            // view see the created document.
            Item.StorageItem.FileUrl = newFileUrl;
            Item.StorageItem.Title = res.Result.FileName;

            //Make a sync option so that the next double click opens the downloaded file
            var newSyncOption = downladsDb.FindOneSyncOptionsIsSyncedByUrl(newFileUrl);

            // Only a synced option leads to the Open action; otherwise the action is left
            // unchanged.
            if (newSyncOption.IsSynced)
            {
                if (!newSyncOption.IsMatched)
                {
                    downladsDb.AddSyncOptions(new LocalStore.SyncOptions()
                    {
                        FileUrl = newFileUrl,
                        IsFolder = false,
                        IsSynced = false,
                    });
                }
                Item.Action = FileActivity.ViewModel.FileActivity.FileActivityAction.Open;
            }

            // Invoke runs synchronously on the dispatcher's thread, so the refresh message's
            // receivers run there and Process returns only after they do.
            _dispatcher.Invoke(() =>
            {
                _messenger.Send(new RefreshCurrentFolderMessage());
            });
        }
    }
}
