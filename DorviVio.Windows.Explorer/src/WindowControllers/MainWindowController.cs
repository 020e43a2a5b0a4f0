/*
 * Builds the main explorer window's view model from either a URL string or a folder item, then
 * registers that view model and its selected file in the window's Autofac container.
 */
using Autofac;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.WindowControllers
{
    public class MainWindowController : WindowController<MainWindow, MainWindowState>
    {
        private string _urlToOpen;
        private FolderItem _folderItem;

        public MainWindowController(ILifetimeScope resolver, string urlToOpen) : base(resolver)
        {
            _urlToOpen = urlToOpen;
        }

        public MainWindowController(ILifetimeScope resolver, FolderItem folderItem) : base(resolver)
        {
            _folderItem = folderItem;
        }

        protected override MainWindowState ResolveViewModel(ILifetimeScope scope)
        {
            // A null URL, whether from the folder constructor or a null argument, falls through to
            // the folder item, which may itself be null.
            if (_urlToOpen != null)
            {
                return scope.Resolve<MainWindowState>(new TypedParameter(typeof(string), _urlToOpen));
            }

            return scope.Resolve<MainWindowState>(new TypedParameter(typeof(FolderItem), _folderItem));
        }

        protected override void CreateIocContainer(ContainerBuilder builder)
        {
            base.CreateIocContainer(builder);

            builder.Register(c => ViewModel).As<DorviVio.Windows.Explorer.Interfaces.IMainWindowState>();
            // The delegate reads SelectedFile at resolve time, so each resolve returns whichever
            // file is selected then.
            builder.Register<object>(c => ViewModel.SelectedFile).As<StorageItem>();
        }
    }
}
