/*
 * Puts share links for the selected items on the clipboard. After an idle check, and a prompt when
 * no non-backup item is selected, it fetches link-title pairs through
 * CopyPathCommand.GetPathListAsync. It then checks the network and copies the pairs as one line of
 * text.
 */
using DorviVio.Windows.Explorer.Interfaces;
using PostSharp.Patterns.Diagnostics;
using System.Net.Http;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.FileActivity.Interfaces;
using System.Collections;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class SendAsLinkCommand : WaitableFilesViewModelCommand
    {
        private IIsOnlineProvider _isOnlineProvider;
        public SendAsLinkCommand(IWaitableFilesViewModel filesWaitable) : base(filesWaitable)
        {
            _isOnlineProvider = filesWaitable as IIsOnlineProvider;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            EnsureIdle();

            // Only the count is used, and items in a user-backup root are excluded from it.
            var selItems = ((IList<object>)parameter).Where(i => !((i as StorageItem)?.Root?.StorageInfo?.IsUserBackup ?? false)).Select(s => (s as StorageItem).Title + (s is FolderItem ? "/" : "")).ToList();

            if (selItems.Count == 0)
            {
                await ShowMessageBoxAsync(StringAssets("SelectToShare"), StringAssets("SendAsLink"));
                return;
            }

            // Every selected element must be a StorageItem for this cast.
            string[] paths = ((IList<object>)parameter)
                .Cast<StorageItem>()
                .Select(i => i.FileUrl)
                .ToArray();
            // The links are created on the server by the copy-path command's share-path call, one
            // per selected item (link -> title).
            var links = await CopyPathCommand.GetPathListAsync(null, (IList<object>)parameter, View);
            // The links have already been fetched here; a false network check still stops the
            // clipboard update.
            if (!await EnsureNetworkConnectedAsync(_isOnlineProvider)) return;

            // Builds an HTML form of the links as space-separated anchors; only the text form
            // below goes to the clipboard.
            var sbHtml = string.Join(" ", links.Select(l => String.Format("<a href='{0}'>{1}</a>", l.Key, l.Value)).ToList());
            // Each pair becomes "title%20-%20link", and the pairs are joined by single spaces;
            // link "L" with title "Report" gives "Report%20-%20L".
            var sbText = string.Join(" ", links.Select(l => String.Format("{1}%20-%20{0}", l.Key, l.Value)).ToList());

            // Replaces the clipboard contents with the text form.
            System.Windows.Clipboard.SetText(sbText);
        }
    }
}
