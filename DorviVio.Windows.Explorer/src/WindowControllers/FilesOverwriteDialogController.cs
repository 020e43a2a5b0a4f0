/*
 * Keeps a destination folder and two storage-item sequences from its caller, then passes them into
 * the dialog's view model when the base controller resolves it from an Autofac scope.
 */
namespace DorviVio.Windows.Explorer.WindowControllers
{
    using System.Collections.Generic;
    using System.Windows;
    using Autofac;
    using DorviVio.Windows.Explorer.Interfaces;
    using DorviVio.Windows.Explorer.ViewModel.CommonDialog;
    using DorviVio.Windows.Explorer.Windows;
    using DorviVio.Windows.FileActivity.ViewModel.Main;
    using GalsaRio.Log;

    public class FilesOverwriteDialogController : WindowController<FilesOverwriteDialog, FilesOverwriteDialogState>
    {
        private FolderItem _destFolder;
        private IEnumerable<StorageItem> _storageItems;
        private IEnumerable<StorageItem> _existItems;

        /// <summary>
        /// The arguments are stored as given, with no null checks, and are read only when the view
        /// model is resolved.
        /// </summary>
        public FilesOverwriteDialogController(ILifetimeScope resolver, FolderItem destFolder, IEnumerable<StorageItem> storageItems, IEnumerable<StorageItem> existItems) : base(resolver)
        {
            _destFolder = destFolder;
            _storageItems = storageItems;
            _existItems = existItems;
        }

        protected override FilesOverwriteDialogState ResolveViewModel(ILifetimeScope scope)
        {
            // Autofac matches the folder by its type, but matches the two sequences by constructor
            // parameter name, so renaming those view-model parameters breaks resolution.
            return scope.Resolve<FilesOverwriteDialogState>(new TypedParameter(typeof(FolderItem), _destFolder), new NamedParameter("storageItems", _storageItems), new NamedParameter("existItems", _existItems));
        }
    }
}
