/*
 * Code-behind for a permissions window. The constructor resolves a ManagePermissionsWindowState
 * from the Autofac scope, makes it the DataContext, and then binds the permissions grid to that
 * state's PermissionsList.
 */
using System.Windows;
using System.Windows.Controls;
using Autofac;
using DorviVio.Windows.Explorer.ViewModel.ManagePermissions;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Windows
{
    [Log]
    public partial class ManagePermissionsWindow : DorviVioWindow
    {
        static Logger Logger = NLog.LogManager.GetCurrentClassLogger();


        public ManagePermissionsWindow(FolderItem folder, ILifetimeScope resolver)
        {
            InitializeComponent();

            // TypedParameter matches by type, so this window fills the IView dependency and folder
            // fills the FolderItem dependency.
            var state = resolver.Resolve<ManagePermissionsWindowState>(
                new TypedParameter(typeof(Interfaces.IView), this),
                new TypedParameter(typeof(FolderItem), folder));

            Initialize(state);
        }




        void Initialize(ManagePermissionsWindowState state)
        {
            if (state != null)
                this.DataContext = state;

            dgPermissions.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("PermissionsList"));
        }
    }
}
