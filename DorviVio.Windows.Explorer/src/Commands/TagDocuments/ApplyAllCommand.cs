/*
 * Applies the tag chosen in each category of the tag dialog to the selected storage items.
 * ExecuteAsync turns the choices into tag ids to set and category ids to clear. Unless the dialog
 * is in upload mode, it sends both to the storage SOAP handler along with the items' URLs. On
 * success it sends one update message per item to rewrite its tag text, then sets the dialog's
 * OkTrigger.
 */
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.TagDocuments;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.Commands.TagDocuments
{
    public class ApplyAllCommand : WaitableViewModelCommand
    {
        private StorageSoapHandler _storageSoapHandler;
        private IMessenger _messenger;
        public event EventHandler CanExecuteChanged;

        public ApplyAllCommand(IWaitableViewModel filesWindow, StorageSoapHandler storageSoapHandler, IMessenger messenger)
                : base(filesWindow)
        {
            _storageSoapHandler = storageSoapHandler;
            _messenger = messenger;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            var documentTagsWindow = parameter as TagDocumentsWindowState;

            // Each category contributes exactly one tag: the one at its SelectedTagIndex.
            List<TagItem> documentTags = documentTagsWindow.DocumentTagCategories
                .Select(d => d.Tags[d.SelectedTagIndex])
                .ToList();

            // Both results are lazy queries over documentTags. Ids of 0 or below other than -1 are
            // neither set nor cleared. For example, ids 5, -1 (category 3) and 0 give
            // DocumentTagsId {5} and ClearCategoriesId {3}.
            documentTagsWindow.DocumentTagsId = documentTags
                .Where(t => t.Id != -1 && t.Id > 0)
                .Select(t => t.Id);

            documentTagsWindow.ClearCategoriesId = documentTags
                .Where(t => t.Id == -1)
                .Select(t => t.CategoryId);

            // In upload mode no call is made, so this freshly created result's IsSuccess alone
            // decides whether the messages below are sent.
            Common.SoapResults.SoapResult result = new Common.SoapResults.SoapResult();

            if (!documentTagsWindow.IsUpload)
            {
                // The virtual name comes from the first item's root storage only, and every URL is
                // sent under that one name.
                var virtualName = ((StorageItem)documentTagsWindow.FileItems[0]).Root.StorageInfo.Name;
                var fileUrls = documentTagsWindow.FileItems.Select(f => ((StorageItem)f).FileUrl);
                result = _storageSoapHandler.TagDocuments(fileUrls, documentTagsWindow.DocumentTagsId, documentTagsWindow.ClearCategoriesId, virtualName);
            }

            if (result?.IsSuccess == true)
            {
                foreach (var storageItem in documentTagsWindow.FileItems)
                {
                    // Tags becomes the titles of the tags sent joined by commas in CategoryId order,
                    // for example categories 2 "Draft" and 1 "Legal" give "Legal,Draft"; a cleared
                    // category ("<No Tag>") adds nothing.
                    _messenger.Send(new UpdateStorageItemMessage((StorageItem)storageItem, item => { storageItem.Tags = string.Join(",", documentTags?.Where(t => t.Id > 0).OrderBy(t => t.CategoryId).Select(t => t.Title) ?? new[] { "" }); }));
                }
                // Set only after a successful result, once every update message has been sent.
                documentTagsWindow.OkTrigger = true;
            }
        }
    }
}
