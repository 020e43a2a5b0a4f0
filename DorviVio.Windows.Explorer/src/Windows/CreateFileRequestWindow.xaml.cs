/*
 * Builds the dialog for creating a file request. The constructor loads the XAML controls and then
 * passes the session, root item and API and status providers to a new
 * CreateFileRequestWindowState, which becomes the window's data context. The window also passes
 * itself into that state. The users grid is bound to the state's Recipients, and FrViewModel reads
 * the state back from DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.ViewModel.CreateFileRequest;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Windows;

/// <summary>
/// Interaction logic for CreateFileRequestWindow.xaml
/// </summary>
public partial class CreateFileRequestWindow : DorviVioWindow
{
    private static Logger Logger = LogManager.GetCurrentClassLogger();

    public CreateFileRequestWindow(string session,
            RootItem rootItem,
            IFileRequestApi fileRequestApi,
            IDriveFilesApi driveFilesApi,
            ILoginStatusProvider loginStatusProvider,
            IApiVersionProvider apiVersionProvider
    )
    {
        InitializeComponent();
        // This call must come after InitializeComponent, because Initialize uses dgUsers, which
        // the XAML loader creates.
        Initialize(session, rootItem, fileRequestApi, driveFilesApi, loginStatusProvider, apiVersionProvider);
    }

    public CreateFileRequestWindowState FrViewModel
    {
        // Returns null rather than throwing if DataContext holds some other type.
        get { return this.DataContext as CreateFileRequestWindowState; }
    }

    private void Initialize(
            string session,
            RootItem rootItem,
            IFileRequestApi fileRequestApi,
            IDriveFilesApi driveFilesApi,
            ILoginStatusProvider loginStatusProvider,
            IApiVersionProvider apiVersionProvider
    )
    {
        this.DataContext = new CreateFileRequestWindowState(this, session, fileRequestApi, driveFilesApi, loginStatusProvider, apiVersionProvider, rootItem);
        // The path is resolved against DataContext, so it binds to the Recipients of the state
        // assigned just above.
        this.dgUsers.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("Recipients"));
    }
}
