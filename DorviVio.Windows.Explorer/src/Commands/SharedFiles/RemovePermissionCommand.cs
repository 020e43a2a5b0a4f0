/*
 * Asks the user to confirm, then deletes the shared-storage permissions of the selected shared
 * items (a list or one item) through the share SOAP handler. ExecuteAsync gathers the share ids
 * and shows the question on the UI dispatcher. Only on Yes does it call RemovePermissionTask,
 * which marks the files window as loading around the delete, and then it reloads the current
 * folder.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Soap;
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
    public class RemovePermissionCommand : WaitableFilesViewModelCommand
    {
        static string sStringRemovePermission => Application.Current.Resources["StringRemoveUserPermission"] as string;

        static string sStringRemovePermissions => Application.Current.Resources["StringRemovePermissions"] as string;

        public RemovePermissionCommand(IWaitableFilesViewModel viewModel) : base(viewModel)
        {
        }
        public async override Task ExecuteAsync(object parameter)
        {
            IList<object> files = parameter as IList<object>;
            SharedFileItem file = parameter as SharedFileItem;

            // An empty or missing list is an error only when the parameter is not a single item
            // either.
            if (null == files || 0 == files.Count)
            {
                if (null == file)
                {
                    View.ShowMessageBox(LocaleStrings.Instance.StringErrorSelectAtLeastOneFileFolder);
                    return;
                }
            }

            List<SharedFileItem> items = null;

            // A single item takes priority; otherwise each list entry is cast, and any entry that
            // is not a SharedFileItem becomes null.
            if (null != file)
            {
                items = new List<SharedFileItem>() { file };
            }
            else
            {
                items = files.ToList().ConvertAll(s => s as SharedFileItem);
            }
            // Joining and splitting again on ';' flattens ShareIds that hold several ids: "12" and
            // "15;16" give [12, 15, 16]. Any part that is not an integer makes int.Parse throw.
            string strIds = string.Join(";", items.Select(s => s.ShareId));
            int[] arrayIds = Array.ConvertAll(strIds.Split(';'), s => int.Parse(s)); ;

            MessageBoxResult rc = MessageBoxResult.No;
            string msg = string.Empty;

            // The wording depends on the number of ids, not of items: one id names the first
            // item's user, and several name the first item's file.
            if (arrayIds.Length == 1)
            {
                msg = string.Format(sStringRemovePermission, items[0].UserFullName);
            }
            else
            {
                msg = string.Format(sStringRemovePermissions, items[0].FileTitle);
            }
            await Application.Current.Dispatcher.InvokeAsync(() => {
                rc = View.ShowMessageBox(msg, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
            });

            if (MessageBoxResult.Yes == rc)
            {
                await RemovePermissionTask(arrayIds);
                FilesWindow?.RefreshCurrentFolder();
            }
        }
        public async Task RemovePermissionTask(int[] sharedStoragesIds)
        {
            FilesWindow.IsLoadingFiles = true;
            // The finally block clears the loading flag even when the delete throws.
            try
            {
                await Task.Run(() =>
                {
                    ShareSoapHandler.Instance.DeleteSharedStorages(sharedStoragesIds);
                });
            }
            finally
            {
                FilesWindow.IsLoadingFiles = false;
            }
        }
    }
}
