/*
 * Tracks whether the system clipboard holds file data and records the result on the ClipboardItem
 * it exposes. The check runs once in the constructor and again on each ClipboardChangedMessage
 * from the messenger.
 */
using System;
using System.Windows;
using GalsaRio.Log;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.Explorer.ViewModel.Main;
using GalsaRio.Common.Wpf;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class ClipboardHandler
    {
        public ClipboardItem Clipboard { get; private set; }
        public ClipboardHandler(IMessenger messenger)
        {
            Clipboard = new ClipboardItem();
            messenger.Register<ClipboardChangedMessage>(this, ClipboardChangedMessageHandler);
            // Runs the check once at construction, so the state matches the clipboard before the
            // first change message arrives.
            ClipboardChangedMessageHandler(new ClipboardChangedMessage());
        }

        private void ClipboardChangedMessageHandler(ClipboardChangedMessage message)
        {
            try
            {
                // File data means a file drop list, or the FileContents or FileGroupDescriptorW
                // formats.
                if (System.Windows.Clipboard.ContainsFileDropList() || System.Windows.Clipboard.ContainsData("FileContents") || System.Windows.Clipboard.ContainsData("FileGroupDescriptorW"))
                {
                    Clipboard.Mode = ClipboardMode.Copy;
                    // When the system clipboard has files, the in-app items and shared items are
                    // cleared and the mode set to Copy, so no earlier in-app items sit alongside
                    // the system flag.
                    Clipboard.Items.Clear();
                    Clipboard.SharedItems.Clear();
                    Clipboard.IsSystemClipboardHasData = true;
                }
                else
                {
                    Clipboard.IsSystemClipboardHasData = false;
                }
            }
            catch (Exception e)
            {
                // WPF clipboard calls can throw when the clipboard cannot be opened; the error is
                // shown and logged instead of escaping into the messenger.
                System.Windows.MessageBox.Show("Unexpected error: " + e.Message, DorviVio.Windows.Common.MessageBoxEs.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                Logger.Error(e);
            }
        }
    }
}
