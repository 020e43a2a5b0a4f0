using System;
using System.Threading.Tasks;
using DorviVio.Windows.Common.Events;
using DorviVio.Windows.Common.OverlayIcon;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.LocalStore.Enum;
using DorviVio.Windows.LocalStore.Model;
using GalsaRio.Common.Messages;
using MvvmLight.Messaging;
using StoragePreviewImage = DorviVio.Windows.Common.ViewModel.Main.StoragePreviewImage;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    public partial class StorageItem
    {
        private string _errorMessage;

        private StoragePreviewImage PreviewImage2;
        private long SizeBytes;

        private long _size;
        private string _hrSize;

        protected StorageItem(string title)
        {
            _hrSize = "";

            Icon = new IconInfo();
            Modified = DateTime.MinValue;
            OverlayIcon = new IconInfo();
            PreviewImage = new StoragePreviewImage(this);

            FileType = "";
            Title = title;
        }

        protected virtual async Task UpdateOverlayIcon(bool recursive)
        {
            // Retrieve the Async File Status
            var hasSyncedItems = Root?.HasSyncedItems == true;
            if (hasSyncedItems)
            {
                var task = TaskFactory.StartNew(GetOverlayIcon);
                OverlayIcon = await task;
            }
            else
            {
                OverlayIcon = new IconInfo { Code = (char)0 };
            }

            // IsSynced is set from the real sync overlay before the unlinked icon can replace it,
            // so an offline item is never counted as synced because of that icon.
            IsSynced = OverlayIcon.Code != 0;

            var message = new GetNetworkStatusMessage();
            // IsAvailable is read right after Send returns, so it holds whatever a recipient set
            // during the send.
            Messenger.Default.Send(message);

            if (!IsSynced && !message.IsAvailable)
            {
                OverlayIcon = sUnlinkedOverlayIcon;
            }

            // A null overlay is turned into the empty code 0 so the check below takes the
            // not-synced branch.
            if (OverlayIcon == null) OverlayIcon = new IconInfo { Code = (char)0 };

            // The not-synced overlay is looked up only when no sync overlay is shown; otherwise it
            // is cleared.
            if (OverlayIcon?.Code == (char)0)
            {
                var task = TaskFactory.StartNew(GetNotSyncOverlayIcon);
                NotSyncOverlayIcon = await task;
            }
            else
            {
                NotSyncOverlayIcon = new IconInfo { Code = (char)0 };
            }

            // If synced
            if (hasSyncedItems)
            {
                await TaskFactory.StartNew(UpdateIsSynced);
            }
            else
            {
                IsSynced = false;
            }
        }
    }
}
