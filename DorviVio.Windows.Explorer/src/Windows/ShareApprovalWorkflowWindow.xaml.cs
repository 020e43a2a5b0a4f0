/*
 * Sets up a share approval workflow window. It opens a child lifetime scope in which this window
 * is registered as IView. From that scope it resolves the window state with the file items and the
 * workflow type. The approvers grid binds to the state's Owners, and the scope is disposed when
 * the window closes.
 */
using Autofac;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class ShareApprovalWorkflowWindow
    {
        /// <summary>
        /// Owned by this window from construction until Closed, when it is disposed and cleared.
        /// </summary>
        private ILifetimeScope lifetimeScope;
        #region Properties

        public ShareApprovalWorkflowWindowState ViewModel => this.DataContext as ShareApprovalWorkflowWindowState;

        #endregion

        #region Constructor

        public ShareApprovalWorkflowWindow(IList<object> fileItems, WorkflowType workflowType, ILifetimeScope resolver)
        {
            InitializeComponent();

            Closed += WorkflowWindow_Closed;

            // The child scope keeps the IView registration local to this window, instead of adding
            // it to the parent container.
            this.lifetimeScope = resolver.BeginLifetimeScope(CreateIocContainer);

            this.DataContext = lifetimeScope.Resolve<ShareApprovalWorkflowWindowState>(new TypedParameter(typeof(IList<object>), fileItems), new TypedParameter(typeof(WorkflowType), workflowType));

            dgApprovers.SetBinding(DataGrid.ItemsSourceProperty, new Binding(nameof(ShareApprovalWorkflowWindowState.Owners)));
        }

        private void CreateIocContainer(ContainerBuilder builder)
        {
            try
            {
                builder.RegisterInstance(this).As<IView>();
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log(AttributePriority = 2)]
        private void WorkflowWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                // Disposing the scope releases the disposable components resolved from it,
                // including the window state.
                this.lifetimeScope.Dispose();

                this.lifetimeScope = null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
