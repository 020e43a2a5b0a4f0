/*
 * Builds link text for selected storage items, or for a folder, and puts it on the Windows
 * clipboard. In plain text mode it composes in-app paths locally from a configured system name.
 * Otherwise it checks the network, then asks the server for a shared path per item inside a
 * cancellable progress window, and writes the links as plain text, an HTML fragment and RTF
 * together. Each helper returns a dictionary from link to title, so the data object builder can
 * pair every link with its display text. GetServerName supplies the custom-scheme prefix used when
 * the server returns no ready-made link.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Config;
using GalsaRio.Common.Utils;
using GalsaRio.Common.Wpf.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using _CommonConfig = DorviVio.Windows.Common.Config;
using _ViewModel = DorviVio.Windows.Explorer.ViewModel.Main;
using _FileActivity = DorviVio.Windows.FileActivity.ViewModel.Main;
using _Config = DorviVio.Windows.Common.Config;
using _Interface = DorviVio.Windows.FileActivity.Interfaces;
using CommunityToolkit.Mvvm.Messaging;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class CopyPathCommand : WaitableFilesViewModelCommand
    {
        #region Fields
        /// <summary>
        /// When true, ExecuteAsync skips the network check and the server and copies only locally
        /// built path text.
        /// </summary>
        public bool IsPlainTextModel { get; set; } = false;

        // Html & RTF format for link sharing
        public const string htmlLinkTmpl = @"<a href='{0}'>{1}</a>";
        /// <summary>
        /// Doubled braces are string.Format escapes; {0} is the link and {1} the shown title, and
        /// \cf1 selects the first colour-table entry declared in rtfDataTmpl.
        /// </summary>
        public const string rtfLinkTmpl = @"\cf1\ul {{\field{{\*\fldinst HYPERLINK ""{0}""}}{{\fldrslt {1}}}}} \ul0";
        /// <summary>
        /// Wraps the joined links in a minimal RTF document whose colour table supplies the link
        /// colour.
        /// </summary>
        public const string rtfDataTmpl = @"{{\rtf {{\colortbl ;\red0\green0\blue238;}} \par {0}}}";
        public const string rtfNewLine = @"\line";

        private _Interface.IIsOnlineProvider isOnlineProvider;
        #endregion

        #region Constructor
        public CopyPathCommand(IWaitableFilesViewModel filesWaitable) : base(filesWaitable)
        {
            // Null when the view model does not offer online state; it is handed to
            // EnsureNetworkConnectedAsync as is.
            isOnlineProvider = filesWaitable as _Interface.IIsOnlineProvider;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Puts links to the selection on the clipboard (the server's shared paths, as text, HTML
        /// and RTF), or in plain text mode the in-app paths as text; with no selection a folder
        /// passed as parameter is used.
        /// </summary>
        public override async Task ExecuteAsync(object parameter)
        {
            // A list parameter is the selection and a FolderItem parameter the fallback; any other
            // parameter leaves both null, and nothing is copied.
            var storageItems = parameter as IList<object>;
            var folderItem = parameter as FolderItem;

            if (IsPlainTextModel)
            {
                var plainList = GetPlainPathListAsync(folderItem, storageItems);
                if (plainList.Count > 0)
                {
                    // Only the keys (the paths) are copied; titles go unused in this mode.
                    Clipboard.SetText(string.Join(Environment.NewLine, plainList.Keys));
                }
                return;
            }

            // Returns without copying when the check fails, before any window opens or server call
            // is made.
            if (!await EnsureNetworkConnectedAsync(isOnlineProvider)) return;

            var list = await GetPathListAsync(folderItem, storageItems, View);
            var dataObject = list != null ? GetDataObject(list) : null;
            if (dataObject != null)
            {
                // Passing true keeps the data on the clipboard after the application exits.
                Clipboard.SetDataObject(dataObject, true);
            }
        }

        public static DataObject GetDataObject(Dictionary<string, string> list)
        {
            DataObject dataObject = null;
            // An empty list yields null, so the caller leaves the clipboard unchanged.
            if (list.Count > 0)
            {
                dataObject = new DataObject();
                dataObject.SetData(DataFormats.Text, string.Join(Environment.NewLine, list.ToList().ConvertAll(s => s.Key)));
                // Each entry becomes an anchor, the anchors are joined by <br/>, and the result
                // goes to HtmlFragment.CopyToClipboard along with the dialog title.
                dataObject.SetData(DataFormats.Html, HtmlFragment.CopyToClipboard(string.Join("<br/>", list.ToList().ConvertAll(s => string.Format(htmlLinkTmpl, s.Key, s.Value))), MessageBoxEs.Title, null));
                dataObject.SetData(DataFormats.Rtf, string.Format(rtfDataTmpl, string.Join(rtfNewLine, list.ToList().ConvertAll(s => string.Format(rtfLinkTmpl, s.Key, s.Value)))));
            }

            return dataObject;
        }

        public static Dictionary<string, string> GetPlainPathListAsync(FolderItem folderItem, IList<object> storageItems)
        {
            var result = new Dictionary<string, string>();

            // An unset system name falls back to a fixed default; e.g. name X and
            // FullPathWithTitle Docs/a.txt give X/Docs/a.txt.
            var systemName = SettingsBase<_Config.Configuration>.Instance.Debug.SystemName;
            if (string.IsNullOrEmpty(systemName))
                systemName = "MELNOLIX Share";

            if (storageItems?.Count > 0)
            {
                // Every element must be a StorageItem or Cast throws, and two items with the same
                // path make Dictionary.Add throw ArgumentException.
                storageItems.Cast<StorageItem>().ToList()
                    .ForEach((item) =>
                    {
                        result.Add(systemName + @"/" + item.FullPathWithTitle, item.Title);
                    });
            }
            else if (folderItem != null)
            {
                result.Add(systemName + @"/" + folderItem.FullPathWithTitle, folderItem.Title);
            }

            return result;
        }

        public static async Task<Dictionary<string, string>> GetPathListAsync(FolderItem folderItem, IList<object> storageItems, IView view)
        {
            // The progress total is the list's count whenever a list is given (even an empty one),
            // otherwise 1 for a folder or 0 for neither.
            int workingCount = storageItems == null ? (folderItem == null ? 0 : 1) : storageItems.Count;
            var wnd = new ProgressWindow();

            wnd.SetProgressMode(false);
            wnd.SetCancellable(true);
            wnd.UpdateProgressBar(workingCount, 0);
            // view must not be null; its window owns the progress dialog.
            wnd.Owner = view.Window;

            // An empty or missing selection falls back to a one-element list holding the folder;
            // with neither, null is passed and the worker returns an empty dictionary.
            IList<object> param = storageItems?.Count > 0 ? storageItems : (folderItem != null ? new List<object>() { folderItem } : null);

            return (await wnd.StartProgressTask(
                $"Generating link(s)...",
                System.Windows.Application.Current.Dispatcher,
                param,
                null,
                GetPathListAsyncTask,
                null));
        }

        /// <summary>
        /// Message boxes go through the application dispatcher with the progress window as owner.
        /// </summary>
        private static Dictionary<string, string> GetPathListAsyncTask(ProgressWindow wnd, CancellationToken ct, object parameter)
        {
            Common.Interfaces.ApiClient.ISharedPathApi iface = Common.SoapManager.Instance.SharedPathApi;
            IList<object> sharedItems = (IList<object>)parameter;

            string serverName = GetServerName();

            Dictionary<string, string> pathList = new Dictionary<string, string>();
            if (sharedItems != null && sharedItems.Count > 0)
            {
                int count = 1;
                foreach (StorageItem item in sharedItems)
                {
                    try
                    {
                        var root = item.Root;
                        // .Result blocks until the server answers; the request carries the root's
                        // title and the item's relative URL.
                        CreateSharedPathSoapResult sharedSoap = iface.CreateSharedPath(root.Title, item.RelativeUrl).Result;

                        if (!string.IsNullOrEmpty(sharedSoap.Link))
                        {
                            pathList.Add(sharedSoap.Link, item.Title);
                        }
                        else
                        {
                            pathList.Add(serverName + sharedSoap.Result.ToString(), item.Title);
                        }
                    }
                    catch (Exception fault)
                    {
                        // A failure on one item is reported and the loop moves on; error code
                        // -10006 gets the localized backend text, any other failure its own
                        // message, and a duplicate link also ends up here because Add throws.
                        if (fault is Common.Exceptions.SoapHandlerException soap && soap.ErrorCode == -10006)
                        {
                            Application.Current.Dispatcher.Invoke(
                                () => MessageBox.Show(wnd,
                                Resources.LocaleStrings.Instance.StringErrorBackendNotSupport,
                                MessageBoxEs.Title,
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation));
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(
                               () => MessageBox.Show(wnd,
                               fault.Message,
                               MessageBoxEs.Title,
                               MessageBoxButton.OK,
                               MessageBoxImage.Exclamation));
                        }
                    }

                    // Progress advances after every item, failed or not, with count running from 1
                    // up to the list's count.
                    wnd.UpdateProgressBar(sharedItems.Count, count++);
                }
            }

            return pathList;
        }

        public static string GetServerName()
        {
            // The Uri constructor throws UriFormatException when the configured URL is relative or
            // malformed.
            var uri = new Uri(SettingsBase<_Config.Configuration>.Instance.UserSettings.Url);
            var serverName = uri.Host;

            if ((uri.Scheme.Equals("http", StringComparison.InvariantCultureIgnoreCase) && uri.Port != 80)
                || (uri.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase) && uri.Port != 443))
            {
                serverName += ":" + uri.Port;
            }

            // as:// is an instance type of this UI
            // URL Protocl Reference
            // https://msdn.microsoft.com/en-us/library/aa767914(v=vs.85).aspx

            serverName = "as://" + serverName + @"/";
            return serverName;
        }
        #endregion
    }
}
