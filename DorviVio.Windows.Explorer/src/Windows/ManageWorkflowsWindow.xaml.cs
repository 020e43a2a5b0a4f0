/*
 * Window for managing workflows whose state is resolved from the container and whose grid lists
 * that state's workflow items.
 */
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class ManageWorkflowsWindow
    {
        #region Constructor

        public ManageWorkflowsWindow(ILifetimeScope resolver)
        {
            InitializeComponent();

            // The TypedParameter hands this window to the state as its IView constructor argument.
            this.DataContext = resolver.Resolve<ManageWorkflowWindowState>(new TypedParameter(typeof(IView), this));

            dgManageWorkflows.SetBinding(DataGrid.ItemsSourceProperty, new Binding(nameof(ManageWorkflowWindowState.WorkflowItems)));
        }

        #endregion
    }
}
