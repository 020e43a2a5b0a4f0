using System;
using System.Windows.Forms;

namespace DorviVio.Windows.Explorer.WinApi
{
    /// <summary>
    /// Lets a window of another program (known by its handle) own a WinForms dialog.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }
}
