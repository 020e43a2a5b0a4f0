using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.WindowControllers
{
    /// <summary>
    /// Opens the versions window for one file, which is handed to the view model with the main
    /// window's state (null when no main window is open) when the scope resolves it.
    /// </summary>
    public class FileVersionsWindowController : WindowController<FileVersionsWindow, FileVersionsWindowState>
    {
        private StorageItem _fileItem;
        private IMainWindowState _parent;

        public FileVersionsWindowController(ILifetimeScope resolver, StorageItem fileItem, IMainWindowState parent) : base(resolver)
        {
            _fileItem = fileItem;
            _parent = parent;
        }

        protected override FileVersionsWindowState ResolveViewModel(ILifetimeScope scope)
        {
            return scope.Resolve<FileVersionsWindowState>(new TypedParameter(typeof(StorageItem), _fileItem),
                new TypedParameter(typeof(IMainWindowState), _parent));
        }
    }
}
