/*
 * Builds the share-creation window: services resolved from the Autofac scope are passed to a new
 * CreateShareWindowState, which becomes the DataContext, and the users grid is bound to its
 * Recipients.
 */
using Autofac;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using NLog;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Windows
{
    /// <summary>
    /// Interaction logic for CreateShareWindow.xaml
    /// </summary>
    public partial class CreateShareWindow : DorviVioWindow
    {
        /// <summary>
        /// Yields null until Initialize has set the DataContext, or if the DataContext holds
        /// another type.
        /// </summary>
        public CreateShareWindowState ShareViewModel { get { return this.DataContext as CreateShareWindowState; } }

        public CreateShareWindow(ILifetimeScope resolver) : base(resolver)
        {
            InitializeComponent();

            // Runs after InitializeComponent so that dgUsers exists when Initialize binds it.
            Initialize(resolver.Resolve<IShareApi>(), resolver.Resolve<IDriveFilesApi>(), resolver.Resolve<ILoginStatusProvider>(), resolver.Resolve<IApiVersionProvider>());
        }

        private static NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        private void Initialize(IShareApi shareApi, IDriveFilesApi driveFilesApi, ILoginStatusProvider loginStatusProvider, IApiVersionProvider apiVersionProvider)
        {
            this.DataContext = new CreateShareWindowState(this, shareApi, driveFilesApi, loginStatusProvider, apiVersionProvider);

            // The path resolves against the DataContext, so the grid lists the state object's
            // Recipients collection.
            dgUsers.SetBinding(DataGrid.ItemsSourceProperty, new Binding("Recipients"));
        }
    }
}
