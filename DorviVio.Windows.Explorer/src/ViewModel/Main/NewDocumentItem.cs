/*
 * Turns a new-document template into a bindable menu item that copies its key, title and
 * extension, loads an icon in the background, and offers a command that hands itself and the
 * target folder to a caller-supplied creation command.
 */
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Wpf.Commands;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public class NewDocumentItem
    {
        private ICommand _newDocumentCommand;
        public string Key { get; private set; }
        public string Title { get; private set; }
        public string Extension { get; private set; }
        public IconInfo Icon { get; private set; }
        public ICommand CreateCommand { get; }

        public NewDocumentItem(NewDocument document, ICommand newDocumentCommand)
        {
            Key = document.Key;
            Title = document.Title;
            Extension = document.Extension;
            // Not awaited, so Icon stays null until the lookup finishes.
            UpdateIcon();
            CreateCommand = new DelegateCommand(Create);
            _newDocumentCommand = newDocumentCommand;
        }

        private async void UpdateIcon()
        {
            // For example, title "Report" and extension "docx" look up "Report.docx".
            Icon = await FileItem.GetFileIcon(Title + "." + Extension);
        }

        private void Create(object obj)
        {
            // A non-FolderItem argument passes a null folder, and a null command does nothing.
            _newDocumentCommand?.Execute(new NewDocumentCommandParameters(this, obj as FolderItem));
        }
    }
}
