/*
 * Window for rejecting a share, whose state is resolved with this window and the initial comments
 * text.
 */
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.ShareApprovalWorkflow;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class RejectShareWindow
    {
        #region Properties

        public RejectShareWindowState ViewModel => this.DataContext as RejectShareWindowState;

        #endregion

        #region Constructor

        public RejectShareWindow(ILifetimeScope resolver, string comments)
        {
            InitializeComponent();

            // Autofac matches each TypedParameter by type, so the state receives this window as
            // IView and the comments as its string argument.
            this.DataContext = resolver.Resolve<RejectShareWindowState>(new TypedParameter(typeof(IView), this), new TypedParameter(typeof(string), comments));
        }

        #endregion
    }
}
