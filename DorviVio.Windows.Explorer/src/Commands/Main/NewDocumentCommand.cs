/*
 * Queues the creation of a new document in a folder, first letting the user settle document tags
 * when tags are supported and defaults exist. Yes keeps the default tags, No opens
 * TagDocumentsWindow whose choices replace them, and Cancel stops. If the outcome is positive, a
 * CreateDocument FileActivityItem carrying the template key and tag ids goes to the file-activity
 * handler's queue. It derives from FileRenameCommand but overrides Execute without calling the
 * base.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using Autofac.Core;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Sync.Services;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class NewDocumentCommand : FileRenameCommand
    {
        /// <summary>
        /// Read from the application resources on each access and used as a prefix for the new
        /// document's name.
        /// </summary>
        private static string sStringNew => Application.Current.Resources["StringNew"] as string;

        IView _view;
        Dispatcher _dispatcher;
        SyncCommonService _syncCommonService;
        ILifetimeScope _resolver;
        IFileActivityHandler _fileActivityHandler;
        IMessenger _messenger;

        public NewDocumentCommand(IView view,
            Dispatcher dispatcher,
            SyncCommonService syncCommonService,
            ILifetimeScope resolver,
            IFileActivityHandler fileActivityHandler,
            IMessenger messenger)
        {
            _view = view;
            _dispatcher = dispatcher;
            _syncCommonService = syncCommonService;
            _resolver = resolver;
            _fileActivityHandler = fileActivityHandler;
            _messenger = messenger;
        }


        public override void Execute(object parameter)
        {
            // Needs a NewDocumentCommandParameters with both Document and Folder set; otherwise
            // nothing happens.
            if (!(parameter is NewDocumentCommandParameters param) || param.Document == null || param.Folder == null) return;

            bool docTagssSupport = _syncCommonService.IsDocumentTagsSupport;
            _ = SyncCommonService.Instance.DocumentTagCategories;
            var defDocTags = SyncCommonService.Instance.DocumentTagsDefault;
            IEnumerable<int> docTagsId = defDocTags?.Select(t => t.Id);
            // Default tag names are joined with commas, e.g. tags A and B give "A,B". With no
            // defaults, both the ids and the string stay null and no prompt is shown.
            string defTagsString = defDocTags != null ? string.Join(",", defDocTags.Select(t => t.Name)) : null;

            IEnumerable<int> cleareCategoriesId = null;
            // True means proceed. It starts true, so without a prompt the defaults are used;
            // Cancel sets null and a closed tag dialog can set false, and both stop the queueing.
            bool? dlgResult = true;
            if (docTagssSupport && !string.IsNullOrEmpty(defTagsString))
            {
                // Invoke is synchronous, so dlgResult and the tag ids are set before the check
                // below reads them.
                _dispatcher.Invoke(() =>
                { 
                    var r = this._view.ShowMessageBox(string.Format(LocaleStrings.Instance.StringTagDocuments, defTagsString), MessageBoxButton.YesNoCancel);
                    if (r == MessageBoxResult.No)
                    {
                        // The tag window gets a null item list, with the new document's title as
                        // its only name.
                        TagDocumentsWindow tagDocs = _resolver.Resolve<TagDocumentsWindow>(new TypedParameter(typeof(IList<object>), null), new TypedParameter(typeof(IEnumerable<string>), new[] { param.Document.Title }));
                        tagDocs.Owner = _view.Window;
                        tagDocs.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dlgResult = tagDocs.ShowDialog();
                        // The dialog's tag ids replace the defaults even if it was not confirmed,
                        // but then dlgResult blocks the queueing.
                        docTagsId = tagDocs.ViewModel.DocumentTagsId;
                        cleareCategoriesId = tagDocs.ViewModel.ClearCategoriesId;
                    }
                    else if (r == MessageBoxResult.Cancel)
                    {
                        dlgResult = null;
                    }
                });
            }

            if (true == dlgResult)
            {
                // The path is folder, separator, prefix, a space and the title, e.g. "docs", "/",
                // prefix "X" and title "Report" give "docs/X Report".
                FileActivityItem item = new FileActivityItem(LoadContentHelper.BuildStorageItem(param.Folder.FileUrl + param.Folder.PathSeparator + sStringNew + " " + param.Document.Title, false, true)) { Action = FileActivityAction.CreateDocument };
                item.Parameters = (FileActivityItemParameters) new CreateDocumentParameters
                {
                    Key = param.Document.Key,
                    DocTagsId = docTagsId?.ToArray(),
                    ClearCategoriesId = cleareCategoriesId?.ToArray()
                };
                _fileActivityHandler.AddToQueue(item);
            }
        }
    }
}
