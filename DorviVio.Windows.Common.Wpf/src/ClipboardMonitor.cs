using System;
using System.Windows.Interop;
using DorviVio.Windows.Common.Wpf.Messages;
using GalsaRio.Common;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Common.Wpf
{
    /// <summary>
    /// Joins the Win32 clipboard viewer chain through a hidden window and broadcasts a
    /// ClipboardChangedMessage on every clipboard change.
    /// </summary>
    public class ClipboardMonitor
    {
        private const int WM_DRAWCLIPBOARD = 0x308;
        private const int WM_CHANGECBCHAIN = 0x030D;
        private readonly IMessenger _messenger;
        private IntPtr _nextClipboardViewer;

        private HwndSource _window;

        public ClipboardMonitor(IMessenger messenger)
        {
            _messenger = messenger;
            var parms = new HwndSourceParameters(
                $"@@{LocaleStrings.Instance.DorviVio}.{GetType().Name}@@");
            // Subtracting 0x10000000 assumes that bit is set in the default style; if it is not,
            // the subtraction corrupts the other bits.
            parms.WindowStyle -= 0x10000000;
            parms.ExtendedWindowStyle |= 0x20;

            _window = new HwndSource(parms);
            _window.AddHook(WndProc);

            // The returned handle is the next viewer in the chain and must receive every message
            // this window forwards.
            _nextClipboardViewer = WinApiProvider.SetClipboardViewer(_window.Handle);
        }

        /// <summary>
        /// Leaves the viewer chain so that later clipboard notifications are not sent to a
        /// destroyed window handle.
        /// </summary>
        ~ClipboardMonitor()
        {
            try
            {
                if (_nextClipboardViewer != IntPtr.Zero)
                {
                    WinApiProvider.ChangeClipboardChain(_window.Handle, _nextClipboardViewer);
                }

                _nextClipboardViewer = IntPtr.Zero;
            }
            catch
            {
                // ignored
            }
        }

        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Forwards the notification after raising the event so that viewers further down
                // the chain still see the change.
                case WM_DRAWCLIPBOARD:
                    OnClipboardChanged();
                    WinApiProvider.SendMessage(_nextClipboardViewer, unchecked((uint)msg), wParam.ToInt32(),
                        lParam.ToInt32());
                    break;
                case WM_CHANGECBCHAIN:
                    // When the viewer being removed is our direct successor, its own successor in
                    // lParam takes its place; otherwise the message is passed along.
                    if (wParam == _nextClipboardViewer)
                    {
                        _nextClipboardViewer = lParam;
                    }
                    else
                    {
                        WinApiProvider.SendMessage(_nextClipboardViewer, unchecked((uint)msg), wParam.ToInt32(),
                            lParam.ToInt32());
                    }

                    break;
            }
            return IntPtr.Zero;
        }

        private void OnClipboardChanged()
        {
            _messenger.Send(new ClipboardChangedMessage());
        }
    }
}
