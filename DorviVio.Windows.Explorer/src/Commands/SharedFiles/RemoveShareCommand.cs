/*
 * Asks the user to confirm, then unshares the selected shared items through the share API; a group
 * item stands for all recipients of its share. ExecuteAsync drops shares already covered by a
 * selected group and builds a ';'-separated id list without duplicates. It shows the question on
 * the UI dispatcher and, on Yes, calls RemoveShareTask and reloads the current folder.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;

namespace DorviVio.Windows.Explorer.Commands.SharedFiles
{
    public class RemoveShareCommand : WaitableFilesViewModelCommand
    {
        public RemoveShareCommand(IWaitableFilesViewModel viewModel) : base(viewModel)
        {
        }

        public async override Task ExecuteAsync(object parameter)
        {
            IList<object> files = parameter as IList<object>;
            SharedFileItem file = parameter as SharedFileItem;

            if (null == files || 0 == files.Count)
            {
                if (null == file)
                {
                    View.ShowMessageBox(LocaleStrings.Instance.StringErrorSelectAtLeastOneFileFolder);
                    return;
                }
            }

            List<SharedFileItem> items = null;

            if (null != file)
            {
                items = new List<SharedFileItem>() { file };
            }
            else
            {
                items = files.ToList().ConvertAll(s => s as SharedFileItem);
            }

            // Drops each single share whose ShareId appears in a selected group's GroupItems,
            // because removing the group covers it, and appends the groups last. Selecting 5, 7
            // and a group holding 5 and 6 leaves 7 and the group.
            var groupItems = items.Where(s => s.IsGroupItem);

            items = items.Where(s => !s.IsGroupItem && !groupItems.Any(g=>g.GroupItems.Any(gi=>gi.ShareId==s.ShareId))).ToList();
            items.AddRange(groupItems);

            // Distinct removes ids repeated across items, so "3;4;3" becomes "3;4".
            string shareIds = string.Join(";", items.Select(s => s.ShareId));
            shareIds = string.Join(";", shareIds.Split(';').Distinct());

            MessageBoxResult rc = MessageBoxResult.No;
            string msg = null;
            string more = "";

            if (items.Count == 1)
            {
                msg = string.Format(LocaleStrings.Instance.StringRemoveShare, GetShareItemTitle(items[0]));
            }
            else
            {
                // Past ten items, the message lists the first nine, an ellipsis and the last entry
                // of the original selection, and the count passed to it is then 9.
                if (items.Count > 10)
                {
                    items = items.Take(9).ToList();
                    SharedFileItem lastFile = files[files.Count - 1] as SharedFileItem;
                    more = $"\n...\n - {GetShareItemTitle(lastFile)}";
                }
                msg = string.Format(LocaleStrings.Instance.StringRemoveSharesMany, items.Count,
                    string.Join(Environment.NewLine + " - ",
                    items.ToList().ConvertAll(s => GetShareItemTitle(s))), more, Environment.NewLine);
            }
            await Application.Current.Dispatcher.InvokeAsync(()=> {
                rc = View.ShowMessageBox(msg, MessageBoxButton.YesNo, MessageBoxImage.Question);
                });

            if (MessageBoxResult.Yes == rc)
            {
                await RemoveShareTask(shareIds);
                FilesWindow?.RefreshCurrentFolder();

            }
        }
        /// <summary>
        /// Gives the file title, a slash, then the recipient's name, or the all-recipients string
        /// for a group item.
        /// </summary>
        private string GetShareItemTitle(SharedFileItem item)
        {
            return item.File.Title + "/" + (item.IsGroupItem? LocaleStrings.Instance.StringAllRecipients: item.UserFullName);
        }
        public async Task RemoveShareTask(string shareIds)
        {
            FilesWindow.IsLoadingFiles = true;
            // The finally block clears the loading flag even when the unshare call fails.
            try
            {
                await SoapManager.Instance.ShareApi.UnshareShareItems(shareIds, null);
            }
            finally
            {
                FilesWindow.IsLoadingFiles = false;
            }
        }
    }
}
