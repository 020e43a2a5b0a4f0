/*
 * Holds the new-document item and the target folder for NewDocumentCommand, both fixed at
 * construction and null-checked there.
 */
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.Main;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class NewDocumentCommandParameters
    {
        public NewDocumentItem Document { get; }
        public FolderItem Folder { get; }
        public NewDocumentCommandParameters(NewDocumentItem document, FolderItem folder) { Document = document; Folder = folder; }
    }
}
