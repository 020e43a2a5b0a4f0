/*
 * Opens a modal permissions dialog for a FolderItem, centred on and owned by the current view's
 * window. Any other parameter, including null, is ignored.
 */
using System.Windows;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.ViewPermissions;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class ShowPermissionsCommand : PromptableCommand
    {
        public ShowPermissionsCommand(IApplication application) : base(application)
        {
        }

        public override void Execute(object parameter)
        {
            FolderItem folder = parameter as FolderItem;
            if (folder == null)
            {
                return;
            }

            ViewPermissionsWindow wnd = new ViewPermissionsWindow(new ViewPermissionsWindowState(folder)) { WindowStartupLocation = WindowStartupLocation.CenterOwner };
            // The owner has to be set before ShowDialog, because CenterOwner positions the dialog
            // relative to its owner.
            Application.DispatchToView((IView v) =>
            {
                wnd.Owner = v.Window;
            });
            // ShowDialog blocks until the user closes the permissions window.
            wnd.ShowDialog();
        }
    }
}
