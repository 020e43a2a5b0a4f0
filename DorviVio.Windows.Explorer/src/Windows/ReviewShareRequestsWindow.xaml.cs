/*
 * Window for reviewing share requests, whose container-resolved state feeds the grid through
 * ShareRequestItems.
 */
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class ReviewShareRequestsWindow
    {
        #region Constructor

        public ReviewShareRequestsWindow(ILifetimeScope resolver)
        {
            InitializeComponent();

            // This window is passed to the state as IView, so the state can refer back to the
            // view.
            this.DataContext = resolver.Resolve<ReviewShareRequestsWindowState>(new TypedParameter(typeof(IView), this));

            dgReviewShareRequests.SetBinding(DataGrid.ItemsSourceProperty, new Binding(nameof(ReviewShareRequestsWindowState.ShareRequestItems)));
        }

        #endregion
    }
}
