// Stand-in for CefSharp.Wpf.ChromiumWebBrowser (CefSharp.Wpf package, not served): a plain control
// with the members the code uses; nothing is drawn. Like the real control, it cannot be created
// when the Chromium runtime (libcef.dll beside the application) is absent.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser, IDisposable
    {
        public ChromiumWebBrowser()
        {
            var libCef = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libcef.dll");
            if (!File.Exists(libCef))
            {
                throw new FileNotFoundException("The Chromium runtime is not installed.", libCef);
            }
        }

        public IContextMenuHandler MenuHandler { get; set; }

        public ILoadHandler LoadHandler { get; set; }

        /// <summary>No browser is hosted, so it never becomes initialized.</summary>
        public bool IsBrowserInitialized => false;

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        /// <summary>Null until a browser is hosted, which the stand-in never does.</summary>
        public IBrowser BrowserCore => null;

        public void Load(string url) { }

        public void Dispose() { }
    }
}
