using System;
using System.IO;
using System.Windows.Input;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using Microsoft.Win32;

namespace DorviVio.Windows.Explorer.Commands.CreateShare
{
    /// <summary>
    /// Adds the recipients of a CSV file (name, e-mail, mobile per line, as ExportRecipientsCommand
    /// writes them) to the share window, each through its add-recipient rules, with the share's
    /// options.
    /// </summary>
    public class ImportRecipientsCommand : ICommand
    {
        private readonly CreateShareWindowState _state;
        private readonly ShareOptionsItem _options;

        public ImportRecipientsCommand(CreateShareWindowState state, ShareOptionsItem options)
        {
            _state = state;
            _options = options;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var dialog = new OpenFileDialog { Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*" };
            if (dialog.ShowDialog(_state.View?.Window) != true)
            {
                return;
            }

            var header = UserItem.GetCsvHeader();
            foreach (var line in File.ReadAllLines(dialog.FileName))
            {
                // The header of an exported list and empty lines are skipped.
                if (string.IsNullOrWhiteSpace(line) || line.Trim().Equals(header, StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                var user = UserItem.FromCsvString(line);
                user.RecipientType = RecipientType.ShareRecipient;
                _state.AddRecipientCommand.Execute(user);
            }
        }
    }
}
