/*
 * Opens a modal drive-information window for a root item passed as the parameter. The window is
 * owned by the current view's window and centred on it, and any other parameter is ignored.
 */
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using PostSharp.Patterns.Diagnostics;
using Autofac;
using System.Windows;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.Explorer.ViewModel.ViewDriveInfo;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class ShowDriveInfoCommand : PromptableCommand
    {
        public ShowDriveInfoCommand(IApplication application) : base(application)
        {

        }

        public override void Execute(object parameter)
        {
            RootItem storage = parameter as RootItem;

            if (storage == null)
            {
                return;
            }

            ViewDriveInfoWindow wnd = new ViewDriveInfoWindow(new ViewDriveInfoWindowState(storage))
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // The owner is set through DispatchToView so CenterOwner has a window to centre on;
            // ShowDialog then blocks until the window closes.
            Application.DispatchToView(v => wnd.Owner = v.Window);
            wnd.ShowDialog();
        }
    }
}
